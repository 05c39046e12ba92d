/*
 * Contract for reading a source document page by page and building target documents from its
 * pages. Init with UnInit and LoadSourceFile with UnloadSourceFile form pairs. Pages are addressed
 * by an index bounded by GetNumberOfPages, and StartNewTargetDocument can change the name it
 * receives through ref.
 */
using System.Collections.Generic;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Logic;

public interface IDocContentParser
{
    void Init(AutoProfilerSettings settings);

    void UnInit();

    void LoadSourceFile(string fileName);

    void UnloadSourceFile();

    int GetNumberOfPages();

    Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults);

    string GetPageText(int pageIndex);

    SkipPageCheckResult CheckForSkipPage(int pageIndex);

    bool CanHandleMultipage { get; }

    void StartNewTargetDocument(ref string targetDocName);

    void AppendPage(int pageIndex);

    void FinishDocument();
}
