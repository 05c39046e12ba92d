/*
 * Treats an XML e-invoice file as a single page. Its fields come from the e-invoice helper,
 * optionally merged with values from an XSLT transformation of the same file. The target document
 * is a plain copy of the source. LoadSourceFile only stores the path, so the file is opened again
 * on each field request, and there is no page text and no page splitting.
 */
using System;
using System.Collections.Generic;

using log4net;
using cyravik.AutoProfiler.Logic.Helper;

using cyravik.Contract.Configuration.AutoProfiler;

using cyravik.Contract;
using System.IO;


namespace cyravik.AutoProfiler.Logic.DocContent.XRechnung
{
    public class XRechnungContentParser : IDocContentParser
    {
        #region sonstige Variablen

        private string _sourceFile = null;

        private AutoProfilerSettings _apSettings = null;
        /// <summary>
        /// Null when Init gets settings of another type; the XSLT step is then skipped, since it
        /// checks for null.
        /// </summary>
        private XRechnungParserSettings _xRechnungSettings = null;

        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_XRechnung");

        #endregion

        #region Konstruktoren



        #endregion

        #region Methoden

        #region IDocContentParser Member

        public void Init(AutoProfilerSettings apSettings)
        {
            _apSettings = apSettings;
            _xRechnungSettings = apSettings.DocContentParserSettings as XRechnungParserSettings;
        }

        public void UnInit()
        {
        }

        public void LoadSourceFile(string fileName)
        {
            _sourceFile = fileName;
            log.DebugFormat("XRechnung LoadSourceFile: {0}", _sourceFile);
        }

        public void UnloadSourceFile()
        {
        }

        public int GetNumberOfPages()
        {
            // The whole file always counts as exactly one page.
            return 1;
        }


        public Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults)
        {
            // Unlike in the other parsers, testResults is an empty dictionary here, never null.
            testResults = new Dictionary<string, object>();
            Dictionary<string, string> ret = new Dictionary<string, string>();

            // Opened read-only with shared reading on every call, and closed when the using block
            // ends.
            using (FileStream stream = new FileStream(_sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ret = EInvoiceHelper.GetValuesFromEInvoice(stream, "XRECHNUNG");

                // Wir bauen hier ein Pattern ein, mit dem man die Felder der
                // meisten PDFs über das Pattern-BoxControl füllen kann. 
                // Somit braucht man keine eigens entwickelten DLLs.
                if (_xRechnungSettings != null && !string.IsNullOrEmpty(_xRechnungSettings.XsltPreparation))
                {
                    string transformedXml = string.Empty;
                    Dictionary<string, string> valuesFromXml = new Dictionary<string, string>();
                    transformedXml = Helper.XmlHelper.TransformXml(EInvoiceHelper.ReadToEndString(stream, null)
                        , _xRechnungSettings.XsltPreparation, _sourceFile);

                    if (!string.IsNullOrEmpty(transformedXml))
                    {
                        valuesFromXml = XmlHelper.GetValuesFromXml(transformedXml);
                    }

                    // ret is replaced by the dictionary the merge helper returns for the helper
                    // values and the transformed values.
                    ret = clsHelper.MergeDictionaries(ret, valuesFromXml);
                }

                stream.Close();
            }

            return ret;
        }

        public string GetPageText(int pageIndex)
        {
            return string.Empty;
        }

        public SkipPageCheckResult CheckForSkipPage(int pageIndex)
        {
            // do nothing here...
            return new SkipPageCheckResult() { IsBlankPage = false, SkipThisPage = false };
        }

        public bool CanHandleMultipage { get { return false; } }


        /// <summary>
        /// The copy is made as soon as the target is started, not in FinishDocument. CopyTo throws
        /// if the target already exists, and targetDocName is passed back unchanged.
        /// </summary>
        public void StartNewTargetDocument(ref string targetDocName)
        {
            FileInfo fi = new FileInfo(_sourceFile);
            fi.CopyTo(targetDocName);
        }

        public void AppendPage(int pageIndex)
        {
            // Wird nicht unterstützt - Laut Vorlage nicht sinnvoll.                 
        }

        public void FinishDocument()
        {
        }

        #endregion

        #endregion
    }
}
