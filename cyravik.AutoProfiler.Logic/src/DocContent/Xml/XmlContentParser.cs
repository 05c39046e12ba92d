/*
 * Reads XML files for the profiler as a single page held in memory. LoadSourceFile detects the
 * file's character set with Ude, decodes the whole file and replaces a few named entities. The
 * other members then serve that text. GetFieldsWithoutPattern optionally applies a configured XSLT
 * first and then extracts values through XmlHelper. A target document is a copy of the source
 * file.
 */
using cyravik.AutoProfiler.Logic.Helper;
using cyravik.Contract.Configuration.AutoProfiler;

using log4net;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Ude;
using Ude.Core;

namespace cyravik.AutoProfiler.Logic.DocContent.Xml {
    public class XmlContentParser : IDocContentParser {
        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_XML");
        private string _sourceFile = null;
        private string _xmlText = null;
        private AutoProfilerSettings _apSettings = null;
        private XmlParserSettings _xmlSettings = null;

        public XmlContentParser() : base() { }

        #region IDocContentParser Members

        public void Init(AutoProfilerSettings apSettings) {
            _apSettings = apSettings;
            // This is null when the configured settings are not XML settings, and
            // GetFieldsWithoutPattern checks for that before using it.
            _xmlSettings = apSettings.DocContentParserSettings as XmlParserSettings;
        }

        public void UnInit() {
        }

        public void LoadSourceFile(string fileName) {
            _sourceFile = fileName;

            // FileShare.ReadWrite allows reading a file that another process still has open for
            // writing.
            using (FileStream fs = new FileStream(_sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                CharsetDetector cdet = new CharsetDetector();
                cdet.Feed(fs);
                cdet.DataEnd();
                // Encoding.Default is the fallback when the detector reports no charset. A
                // reported charset name unknown to Encoding.GetEncoding would throw.
                Encoding encoding = Encoding.Default;
                if (!string.IsNullOrEmpty(cdet.Charset)) {
                    encoding = Encoding.GetEncoding(cdet.Charset);
                }
                // Rewinds the stream, because feeding the detector consumed it.
                fs.Position = 0;
                // This StreamReader constructor still honours a byte order mark, which takes
                // precedence over the detected encoding.
                using (StreamReader sr = new StreamReader(fs, encoding)) {
                    _xmlText = PrepareXml(sr.ReadToEnd());
                    sr.Close();
                }
                fs.Close();
            }
        }

        /// <summary>
        /// XML predefines only five named entities, so HTML entities for German umlauts and sharp s
        /// would otherwise be undefined references. They are replaced with the literal characters
        /// before parsing.
        /// </summary>
        private string PrepareXml(string rawXmlString) {
            rawXmlString = rawXmlString.Replace("&Uuml;", "Ü")
                .Replace("&Ouml;", "Ö")
                .Replace("&Auml;", "Ä")
                .Replace("&szlig;", "ß")
                .Replace("&uuml;", "ü")
                .Replace("&ouml;", "ö")
                .Replace("&auml;", "ä");

            return rawXmlString;
        }

        public void UnloadSourceFile() {
        }

        public int GetNumberOfPages() {
            //a xml will be always a single page
            return 1;
        }

        public Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults) {
            testResults = null;
            var result = new Dictionary<string, string>();

            if (string.IsNullOrEmpty(_xmlText))
                return result;

            if (_xmlSettings != null && !string.IsNullOrEmpty(_xmlSettings.XsltPreparation)) {
                // The stored text is replaced by the transformed result, so GetPageText called
                // afterwards returns the transformed XML. An empty transform result yields no
                // fields.
                _xmlText = XmlHelper.TransformXml(_xmlText, _xmlSettings.XsltPreparation, _sourceFile);
                if (string.IsNullOrEmpty(_xmlText)) {
                    return result;
                }
            }

            // Field names and values come from XmlHelper.GetValuesFromXml applied to the current
            // text.
            result = XmlHelper.GetValuesFromXml(_xmlText);


            return result;
        }

        public string GetPageText(int pageIndex) {
            if (string.IsNullOrEmpty(_xmlText))
                return string.Empty;
            return _xmlText;
        }

        public SkipPageCheckResult CheckForSkipPage(int pageIndex) {
            return new SkipPageCheckResult {
                IsBlankPage = false,
                SkipThisPage = false
            };
        }

        public bool CanHandleMultipage {
            get {
                return false;
            }
        }

        public void StartNewTargetDocument(ref string targetDocName) {
            FileInfo srcFile = new FileInfo(_sourceFile);
            // Copy throws if targetDocName already exists, since CopyTo is called without
            // overwrite.
            srcFile.CopyTo(targetDocName); //just copy source file to target document
        }

        public void AppendPage(int pageIndex) {
            //just xml, one page only...
            //do nothing here
        }

        public void FinishDocument() {
            //just xml, one page only...
            //do nothing here
        }

        #endregion
    }
}
