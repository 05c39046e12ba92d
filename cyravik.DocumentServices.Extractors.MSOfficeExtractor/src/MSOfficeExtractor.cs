/*
 * Extracts plain text from Office and RTF files, choosing a reader by the file's extension, and
 * records a shell thumbnail as the document's properties. SourceFileName must be set before
 * GetContent is called. GetContent fills the properties field that GetDocumentProperties later
 * returns, so that method gives null until a thumbnail has been captured.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.IO;
using IExtractor;
using System.Collections.Generic;
using GetDocText.Doc;

namespace cyravik.DocumentServices.Extractors
{
    public class MSOfficeExtractor : IExtractor.IExtractor
    {
        private string[] _fileExtensions = null;
        public MSOfficeExtractor()
        {
            // Upper case with no dot, the same form GetContent derives from the file name. DOT has
            // no case of its own and falls to the default reader.
            this._fileExtensions = new string[]{ "DOC", "XLS", "PPT", "DOT", "PPS", "RTF", "DOCX", "XLSX", "PPTX" } ;
        }

        public string[] FileExtensions => _fileExtensions;

        public bool CanProcessLanguage => false;
        public bool CanCreateSupplementalDocument => false;
        public string SupplementalTargetFilename => null;
        /// <summary>
        /// Setting this has no effect.
        /// </summary>
        public bool RunOcrInProcess { set { } }

        private string _sourceFileName;
        public string SourceFileName
        {
            get
            {
                return _sourceFileName;
            }
            set
            {
                _sourceFileName = value;
            }
        }

        public string GetContent()
        {
            // Thrown before the try blocks, so it reaches the caller unwrapped.
            if (!File.Exists(_sourceFileName))
                throw new FileNotFoundException("MSOfficeExtractor Error: Source file not found.");
            
            try
            {
                // If the thumbnail fails, the properties field keeps whatever it held before,
                // possibly null.
                using (Microsoft.WindowsAPICodePack.Shell.ShellFile shellFile = Microsoft.WindowsAPICodePack.Shell.ShellFile.FromFilePath(_sourceFileName))
                    _documentProperties = new DocumentPropertiesElement() 
                    { 
                        Thumbnailpreview = IExtractor.DocumentServices.CommonThumbnailHelper.GetThumbnailForPage(shellFile.Thumbnail.ExtraLargeBitmap)
                    };
            }
            catch (Exception)
            {
                // do nothing. Thumbnailpreview is optional
            }

            try
            {
                // For example, "report.Docx" gives ".Docx", then ".DOCX", then "DOCX". A name with
                // no extension gives "", which goes to the default branch.
                string fileType = Path.GetExtension(_sourceFileName).ToUpper().Trim(new char[] { '.' });
                switch (fileType)
                {
                    case "RTF":
                        using (RichTextBox rtb = new RichTextBox())
                        using (StreamReader sr = new StreamReader(_sourceFileName, true))
                        {
                            try
                            {
                                // The control parses the RTF markup, and its Text property returns
                                // it without formatting.
                                rtb.Rtf = sr.ReadToEnd();
                                return rtb.Text;
                            }
                            finally
                            {
                                sr.Close();
                            }
                        }

                    case "DOCX":
                        DocxToText t = new DocxToText(_sourceFileName);
                        return t.ExtractText();

                    case "DOC":
                        TextLoader txtLoader = new TextLoader(_sourceFileName);
                        string allText = "";
                        // A failed load returns an empty string rather than throwing.
                        if (!txtLoader.LoadText(out allText))
                            return "";
                        return allText;


                    case "XLS":
                    case "XLSX":
                        return ExcelReaderHelper.ReadFromExcelFile(_sourceFileName);

                    case "PPTX":
                        return PptxToText.PptxToText.ConvertPptxToText(_sourceFileName);

                    case "PPT":
                    case "PPS":
                    // Every extension without its own case is read here, including DOT and any
                    // unlisted one.
                    default:
                        using (TextReader tr = new FilterReader(_sourceFileName))
                        {
                            try
                            {
                                return tr.ReadToEnd();
                            }
                            finally
                            {
                                tr.Close();
                            }
                        }
                }
            }
            catch (Exception e)
            {
                // Every extraction failure is rethrown as a plain Exception whose message holds
                // the full text of the original.
                throw new Exception("MSOfficeExtractor Error while extracting document. Details: " + e.ToString());
            }

        }
        #region ToTest

        /// <summary>
        /// This setter and the ones in this region accept values and ignore them.
        /// </summary>
        public void SetLanguage(System.Globalization.CultureInfo language) { }
        public Dictionary<string, IExtractor.IExtractor> SetAvailableExtractors { set { } }
        public Dictionary<string, string> ExtendedProperties { set { } }

        private DocumentPropertiesElement _documentProperties;
        public DocumentPropertiesElement GetDocumentProperties()
        {
            return _documentProperties;
        }
        public int ObjectId { set { } }
        public int VersionId { set { } }
        public int SystemReferenceId { set { } }

        #endregion

    }


}
