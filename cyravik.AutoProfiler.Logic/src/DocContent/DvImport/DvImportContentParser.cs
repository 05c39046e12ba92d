/*
 * Implements the document parser interface without reading any content. It keeps the loaded file
 * name and reports no pages, no fields and no text. It produces no target document, and the
 * settings passed to Init are not stored.
 */
using System.Collections.Generic;

using log4net;
using cyravik.AutoProfiler.Logic.Helper;

using cyravik.Contract.Configuration.AutoProfiler;

using cyravik.Contract;


namespace cyravik.AutoProfiler.Logic.DocContent.DvImport
{
    public class DvImportContentParser : IDocContentParser
    {
        #region sonstige Variablen

        private string _sourceDvImportFile = null;

        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_DVIMPORT");

        #endregion

        #region Konstruktoren



        #endregion

        #region Methoden

        #region IDocContentParser Member

        public void Init(AutoProfilerSettings settings)
        {
        }

        public void UnInit()
        {
        }

        public void LoadSourceFile(string fileName)
        {
            _sourceDvImportFile = fileName;

        }

        public void UnloadSourceFile()
        {
        }

        public int GetNumberOfPages()
        {
            // With a count of zero, a caller looping up to this value reads no pages from this
            // parser.
            return 0;
        }


        public Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults)
        {
            testResults = null;
            // Returns null rather than an empty dictionary, unlike the other parsers here, so
            // callers must allow for a null result.
            return null;
        }

        public string GetPageText(int pageIndex)
        {
            return string.Empty;
        }

        public bool CanHandleMultipage { get { return false; } }

        public SkipPageCheckResult CheckForSkipPage(int pageIndex)
        {
            // do nothing here...
            return new SkipPageCheckResult() { IsBlankPage = false, SkipThisPage = false };
        }

        public void StartNewTargetDocument(ref string targetDocName)
        {
        }

        public void AppendPage(int pageIndex)
        {
        }

        public void FinishDocument()
        {
        }

        #endregion

        #endregion
    }
}
