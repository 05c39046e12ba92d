using System.Collections.Generic;
using System.Linq;

namespace cyravik.AutoProfiler.Logic.Settings
{
    /// <summary>
    /// Contract every content parser implements: init, load a file, read pages, then build target
    /// documents page by page.
    /// </summary>
    public interface IDocContentParser
    {
        void Init(AutoProfilerSettings settings);
        void UnInit();

        void LoadSourceFile(string fileName);
        void UnloadSourceFile();

        int GetNumberOfPages();
        /// <summary>
        /// Returns the fields of one page; pageIndex should fall below GetNumberOfPages().
        /// </summary>
        Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex);
        string GetPageText(int pageIndex);

        /// <summary>
        /// if true, we start and end only new documents without input from the content parser
        /// </summary>
        bool CanHandleMultipage { get; }

        /// <summary>
        /// The name is passed by ref so the parser can change the target document name.
        /// </summary>
        void StartNewTargetDocument(ref string targetDocName);
        void AppendPage(int pageIndex);
        void FinishDocument();
    }
}
