/*
 * Reads a PDF source and writes target documents from it. LoadSourceFile may first replace the
 * source on disk with an OCR result from an external tool; it then opens the file and keeps the
 * stream open until UnloadSourceFile. The page calls read form fields, embedded invoice XML and
 * page text from that open file. Splitting follows StartNewTargetDocument, then AppendPage for
 * each page, then FinishDocument, which writes either a full copy or the recorded page range,
 * optionally rendered to images and saved as PDF/A. Init must run before loading and finishing,
 * since both read the settings.
 */
using System;
using System.Collections.Generic;

using log4net;

using cyravik.AutoProfiler.Logic.Helper;

using cyravik.Contract.Configuration.AutoProfiler;

using Mivoza.Pdf;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Standards;

namespace cyravik.AutoProfiler.Logic.DocContent.Pdf
{
    public class PdfContentParser : IDocContentParser
    {
        #region sonstige Variablen

        private string _sourceFile = null;
        private string _currentTargetFileName;

        /// <summary>
        /// _pOrig is built on this stream, which is closed only in UnloadSourceFile.
        /// </summary>
        private Stream _pOrigStream = null;
        private Mivoza.Pdf.Core.PdfFile _pOrig = null;
        private PdfContentExtractor _pdfContentExtractor = null;

        /// <summary>
        /// First and last page index passed to AppendPage for the current target. Both are null
        /// until a page is appended and are reset by StartNewTargetDocument.
        /// </summary>
        private int? _appendPageStart = null;
        private int? _appendPageEnd = null;

        private int _pages = 0;

        /// <summary>
        /// Metadata from the source with the brand name added to Producer; SavePdfFixedDocument
        /// writes it into every target it saves.
        /// </summary>
        private PdfDocumentInformation _pdfDocumentInformation;

        private AutoProfilerSettings _apSettings = null;
        private PdfParserSettings _pdfSettings = null;

        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_PDF");

        #endregion

        #region OCR-Variablen

        // Wenn leer, dann wird der Nativetext aus dem PDF erkannt. 
        // Im Moment wird OCR über das cyravik.DocumentServices.ToolCaller gemacht, weil wir eine
        // benutzerunabhängige Implementierung brauchen, die auch im Service läuft.
        private static string _ocrWorkingDir = null;
        /// <summary>
        /// Both static paths are set once per process by the static constructor and shared by all
        /// instances.
        /// </summary>
        private static string _docServicesToolCaller = null;

        #endregion

        #region Konstruktoren

        static PdfContentParser()
        {
            // Arbeitsverzeichnis für das OCR der PDF-Dateien erstellen
            string appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The working folder sits under the roaming application data folder and is created
            // when missing; CreateDirectory also creates the intermediate folder.
            string ocrWorkingDir = Path.Combine(Path.Combine(appDataDir, "cyravik"), "pdfcontentocr");
            if (!Directory.Exists(ocrWorkingDir))
            {
                Directory.CreateDirectory(ocrWorkingDir);
            }
            PdfContentParser._ocrWorkingDir = ocrWorkingDir;

            // The tool is looked for in a fixed subfolder of the folder above the one holding this
            // assembly: for an assembly in X\bin the path is X\<subfolder>\<exe>.
            DirectoryInfo di = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Directory.Parent;
            PdfContentParser._docServicesToolCaller = Path.Combine(Path.Combine(di.FullName, "cyravik.DocumentServices"), "cyravik.DocumentServices.ToolCaller.exe");
        }

        #endregion

        #region Methoden

        #region IDocContentParser Member

        public void Init(AutoProfilerSettings apSettings)
        {
            _apSettings = apSettings;
            _pdfSettings = apSettings.DocContentParserSettings as PdfParserSettings;
        }

        public void UnInit()
        {
        }

        public void LoadSourceFile(string sourceFile)
        {
            _sourceFile = sourceFile;

            if (_pdfSettings.RunOcr)
            {
                log.DebugFormat("PdfContentParser (with OCR option) LoadSourceFile: {0}", sourceFile);

                // When the tool is not found, OCR is skipped without a log entry and the original
                // file is parsed.
                if (File.Exists(_docServicesToolCaller))
                {
                    // A time-stamped base name in the working folder is passed to the helper,
                    // which builds the output file name.
                    string tempFileName = clsHelper.GetUniqueFileName(_ocrWorkingDir, DateTime.Now.ToString("yyyyMMddHHmmss"), ".PDF");


                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = _docServicesToolCaller;
                    p.StartInfo.Arguments = string.Format("/task:ocr /sourcefile:\"{0}\" /outputpreviewfile:\"{1}\" /language:deu", sourceFile, tempFileName);
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    p.StartInfo.UseShellExecute = false;
                    p.Start();
                    // WaitForExit returns once the timeout expires even if the tool is still
                    // running; HasExited below tells the two cases apart.
                    p.WaitForExit(1500000); // Maximal 25 Minuten Timeout

                    // timeout: 
                    if (!p.HasExited)
                    {
                        p.Kill();
                        PdfContentParser.log.Error("OCR timeout.");
                    }
                    else
                    {
                        // The exit code is read only after a normal exit and is cast to the result
                        // enum. Only GeneralError is logged as an error; any other code is logged
                        // at debug level.
                        global::IDispatcher.OcrRunnerResult result = (global::IDispatcher.OcrRunnerResult)p.ExitCode;

                        switch (result)
                        {
                            case global::IDispatcher.OcrRunnerResult.GeneralError:
                                PdfContentParser.log.Error("OCR terminated with error.");
                                break;

                            default:
                                PdfContentParser.log.DebugFormat("OCR terminated with exit code: {0}", result);
                                break;
                        }
                    }

                    // The output is used whenever it exists, even after a timeout or an error
                    // exit. Copying it over the source changes the file on disk, so all later
                    // steps, including the full copy in FinishDocument, work on the searchable
                    // version.
                    if (File.Exists(tempFileName))
                    {
                        // Die Originaldatei ersetzen
                        File.Copy(tempFileName, sourceFile, true);
                        log.InfoFormat("Replacing source file {0} with searchable PDF file {1}", sourceFile, tempFileName);

                        // Die temporäre Datei löschen
                        File.Delete(tempFileName);
                        log.InfoFormat("Temporary OCR PDF file deleted: {0}", tempFileName);
                    }
                }
            }
            else
            {
                log.DebugFormat("PdfContentParser LoadSourceFile: {0}", sourceFile);
            }

            // FileShare.Read lets other readers open the file while it is held here, but writers
            // are refused until UnloadSourceFile.
            _pOrigStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            _pOrig = new Mivoza.Pdf.Core.PdfFile(_pOrigStream);
            _pages = _pOrig.PageCount;

            _pdfDocumentInformation = _pOrig.ExtractDocumentInformation();

            log.DebugFormat("PdfContentParser loaded: {0}", sourceFile);

            // A source without document information gets an empty one, so that Producer can be set
            // below.
            if (_pdfDocumentInformation == null)
            {
                _pdfDocumentInformation = new PdfDocumentInformation();
            }

            // Example: a Producer of "Writer" becomes "Writer (Brand)", where Brand is the current
            // brand name; an empty Producer becomes just the brand name.
            if (string.IsNullOrEmpty(_pdfDocumentInformation.Producer))
            {
                _pdfDocumentInformation.Producer = cyravik.Branding.BrandManager.CurrentProfile.BrandName;
            }
            else
            {
                _pdfDocumentInformation.Producer += $" ({cyravik.Branding.BrandManager.CurrentProfile.BrandName})";
            }
        }

        /// <summary>
        /// Only the stream is closed; _pOrig and the page range stay as they are until the next
        /// LoadSourceFile replaces them.
        /// </summary>
        public void UnloadSourceFile()
        {
            log.Debug("PdfContentParser UnloadSourceFile");
            _pOrigStream.Close();
            _pOrigStream.Dispose();
        }

        public int GetNumberOfPages()
        {
            return _pages;
        }

        public Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults)
        {
            testResults = null;
            // Keys are upper-cased and also compared ignoring case, so two fields whose names
            // differ only in case share one entry and the later one wins.
            Dictionary<string, string> ret = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            try
            {
                var p = _pOrig.ExtractPage(pageIndex);
                if ((p != null) && (p.Fields != null))
                {
                    foreach (var f in p.Fields)
                    {
                        if (!string.IsNullOrEmpty(f.Name))
                        {
                            // Text boxes count only with non-empty text. List and combo boxes
                            // count only when their Value is a non-empty string; values of any
                            // other type are left out.
                            if (f is PdfTextBoxField)
                            {
                                string val = (f as PdfTextBoxField).Text;
                                if (!string.IsNullOrEmpty(val)) ret[f.Name.ToUpper()] = val;
                            }
                            if ((f is PdfListBoxField) || (f is PdfComboBoxField))
                            {
                                if (f.Value is string && !string.IsNullOrEmpty(f.Value as string))
                                {
                                    ret[f.Name.ToUpper()] = f.Value as string;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception epdf)
            {
                log.ErrorFormat("Error reading PDF form fields on page {0}. Details: {1}", pageIndex, epdf.Message);
            }

            try
            {
                // Attachments belong to the whole document, so they are read only for page 0 and
                // merged into that page's result.
                if (pageIndex == 0)
                {
                    // Die Dokument-Attachments checken
                    PdfDocumentFileAttachmentCollection attachments = _pOrig.ExtractFileAttachments();
                    foreach (var attach in attachments)
                    {
                        // An attachment with any of the three fixed invoice file names, compared
                        // ignoring case, is parsed by the e-invoice helper and its values are
                        // merged in.
                        if (attach.FileName.Equals("zugferd-invoice.xml", StringComparison.InvariantCultureIgnoreCase)
                            || attach.FileName.Equals("factur-x.xml", StringComparison.InvariantCultureIgnoreCase)
                            || attach.FileName.Equals("xrechnung.xml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            using (var stream = new MemoryStream(attach.Payload))
                            {
                                ret = clsHelper.MergeDictionaries(ret
                                    , Helper.EInvoiceHelper.GetValuesFromEInvoice(stream, "ZUGFERD"));
                                stream.Close();
                            }
                        }

                        // Werte aus XML extrahieren über XSLT-Transformation
                        if (attach.FileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)
                            && _pdfSettings != null
                            && !string.IsNullOrEmpty(_pdfSettings.XsltPreparation))
                        {
                            string transformedXml = string.Empty;
                            Dictionary<string, string> valuesFromXml = new Dictionary<string, string>();
                            using (var stream = new MemoryStream(attach.Payload))
                            {
                                transformedXml = Helper.XmlHelper.TransformXml(EInvoiceHelper.ReadToEndString(stream, null)
                                    , _pdfSettings.XsltPreparation, _sourceFile);
                            }

                            if (!string.IsNullOrEmpty(transformedXml))
                            {
                                valuesFromXml = XmlHelper.GetValuesFromXml(transformedXml);
                            }
                            ret = clsHelper.MergeDictionaries(ret, valuesFromXml);
                        }
                    }
                }
            }
            catch (Exception exf)
            {
                // Errors here are logged, and the fields gathered so far are still returned.
                log.ErrorFormat("Error checking for ZUGFeRD attachments. Details: {0}", exf.Message);
            }

            return ret;
        }

        public string GetPageText(int pageIndex)
        {
            log.DebugFormat("PdfContentParser GetPageText for page {0}", pageIndex);
            // Each call builds a new extractor for the page from the open file; the field keeps it
            // only until the next call.
            _pdfContentExtractor = new PdfContentExtractor(_pOrig.ExtractPage(pageIndex));
            string ret = _pdfContentExtractor.ExtractText();
            log.Debug("PdfContentParser GetPageText completed");

            return ret;
        }

        public SkipPageCheckResult CheckForSkipPage(int pageIndex)
        {
            // do nothing here...
            return new SkipPageCheckResult() { IsBlankPage = false, SkipThisPage = false };
        }

        public bool CanHandleMultipage { get { return true; } }

        public void StartNewTargetDocument(ref string targetDocName)
        {
            // Do not create a physical file! This will be done in FinishDocument()

            log.DebugFormat("PdfContentParser StartNewTargetDocument: {0}", targetDocName);
            
            _currentTargetFileName = targetDocName;
            // Clearing the range means that, in split mode, a target with no AppendPage call ends
            // in the no-pages branch of FinishDocument.
            _appendPageStart = null;
            _appendPageEnd = null;
        }

        public void AppendPage(int pageIndex)
        {
            log.DebugFormat("PdfContentParser AppendPage for page {0}", pageIndex);

            // Only the first and the latest index are kept: appending 2, 3 and 5 gives a start of
            // 2 and an end of 5, which FinishDocument passes to ExtractPages as one range.
            if (!_appendPageStart.HasValue)
            {
                _appendPageStart = (_appendPageEnd = pageIndex);
            }
            else
                _appendPageEnd = pageIndex;
        }

        public void FinishDocument()
        {
            log.Debug("PdfContentParser FinishDocument");

            // With no new-document indicator and neither split option set, the source is not
            // split: the whole file is copied to the target and the page range is ignored.
            if (string.IsNullOrEmpty(_apSettings.NewDocIndicator)
                && !_apSettings.StartNewDocWhenSameFieldValueAppears
                && !_apSettings.SplitAllPages)
            {
                FileInfo fi = new FileInfo(_sourceFile);
                // FileInfo.CopyTo without overwrite throws when the target already exists.
                fi.CopyTo(_currentTargetFileName);
                // A null MarkDocAsPdfA counts as false.
                bool isMarkAsPdfAFormat = _pdfSettings.MarkDocAsPdfA.HasValue ? _pdfSettings.MarkDocAsPdfA.Value : false;

                if (isMarkAsPdfAFormat)
                {
                    using (FileStream file = new FileStream(_currentTargetFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        PdfFixedDocument pdf = new Mivoza.Pdf.PdfFixedDocument(file);
                        bool isPdfA = false;

                        // A file that already declares a PDF/A-1 output intent is kept unchanged.
                        if (pdf.OutputIntents != null)
                        {
                            foreach (PdfOutputIntent currentPdfOutput in pdf.OutputIntents)
                            {
                                if (currentPdfOutput.Type == PdfOutputIntentType.GTS_PDFA1)
                                {
                                    isPdfA = true;
                                    log.Debug("PDF is already in PDF/A format. Original file will be imported.");
                                }
                            }
                        }

                        if (!isPdfA)
                        {
                            // GetTempFileName creates an empty file that the save then writes
                            // into; the finally block removes it whether or not the replacement
                            // succeeds.
                            var tempFile = Path.GetTempFileName();

                            try
                            {                                
                                if (_pdfSettings.RenderPdfPagesToImage)
                                {
                                    log.Debug("Start rendering process. New PDF/A File will be imported.");
                                    // Rendering replaces each page with an image of it before the
                                    // PDF/A save.
                                    var docRendered = PdfPageRenderer(pdf);

                                    SavePdfFixedDocument(docRendered, tempFile);
                                }
                                else
                                {
                                    log.Debug("Original PDF will be converted to PDF/A format and imported.");
                                    SavePdfFixedDocument(pdf, tempFile);
                                }

                                // The stream on the target is closed before the target is deleted
                                // and replaced by the converted file; the using block then
                                // disposes it again.
                                file.Close();
                                File.Delete(_currentTargetFileName);
                                File.Copy(tempFile, _currentTargetFileName);
                            }
                            finally
                            {
                                if (File.Exists(tempFile))
                                {
                                    File.Delete(tempFile);
                                }
                            }
                        }
                    }
                }
            }
            else if (_appendPageStart.HasValue && _appendPageEnd.HasValue)
            {
                PdfFixedDocument newPDF = new PdfFixedDocument();
                PdfPage[] pages = _pOrig.ExtractPages(_appendPageStart.Value, _appendPageEnd.Value);

                foreach (var page in pages)
                {
                    newPDF.Pages.Add(page);
                }

                if (_pdfSettings.RenderPdfPagesToImage)
                {
                    var docRendered = PdfPageRenderer(newPDF);
                    SavePdfFixedDocument(docRendered, _currentTargetFileName);
                }
                else
                {
                    SavePdfFixedDocument(newPDF, _currentTargetFileName);
                }
            }
            else
            {
                // No target file is written in this case, so the empty-file check below finds
                // nothing to reject.
                log.Error("Target PDF document has no pages!");

            }

            // A target that exists but holds zero bytes is treated as a failed result and raises
            // an exception; a missing target does not.
            var targetFileInfo = new FileInfo(_currentTargetFileName);
            if (targetFileInfo.Exists && targetFileInfo.Length <= 0)
            {
                throw new AutoProfilerRuntimeException($"Die Datei '{targetFileInfo.FullName}' ist nach der Verarbeitung leer (0 KB).");
            }
        }

        /// <summary>
        /// Adds an sRGB output intent built from an embedded ICC profile, the prepared document
        /// information and new XMP metadata. It then saves as PDF/A-1b when MarkDocAsPdfA is true,
        /// and as plain PDF otherwise, clearing the output intents before the plain save.
        /// </summary>
        private void SavePdfFixedDocument(PdfFixedDocument p, string targetFileName)
        {
            PdfIccColorSpace colorSpace = new PdfIccColorSpace();

            colorSpace.IccProfile = clsHelper.GetEmbeddedByteaResource("srgb.profile");
            
            PdfOutputIntent outputIntentInfo = new PdfOutputIntent();
            outputIntentInfo.Type = PdfOutputIntentType.GTS_PDFA1;
            outputIntentInfo.Info = "sRGB IEC61966-2.1";
            outputIntentInfo.OutputConditionIdentifier = "Custom";
            outputIntentInfo.DestinationOutputProfile = colorSpace;
            
            p.OutputIntents = new PdfOutputIntentCollection();
            p.OutputIntents.Add(outputIntentInfo);

            p.DocumentInformation = _pdfDocumentInformation;
            p.XmpMetadata = new Mivoza.Pdf.PdfXmpMetadata();

            try
            {
                // The comparison with true is false for null as well as for false, so both of
                // those save as plain PDF.
                if (_pdfSettings.MarkDocAsPdfA == true)
                {
                    using (FileStream file = new FileStream(targetFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                    {
                        PdfAFormatter.Save(p, file, PdfAFormat.PdfA1b);
                        file.Close();
                    }
                }
                else
                {
                    using (FileStream file = new FileStream(targetFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                    {
                        p.OutputIntents = new PdfOutputIntentCollection();
                        p.Save(file);
                        file.Close();
                    }
                    log.Info("PdfContentParser saved document in standard PDF format.");
                }

            }
            catch (PdfAAggregateException ex)
            {
                log.Warn("PDFInvalidPDFAFormatException: Document cannot be saved in PDF-A format. Using original document.");
                
                using (FileStream file = new FileStream(targetFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                {
                    p.OutputIntents = new PdfOutputIntentCollection();
                    p.Save(file);
                    file.Close();
                }

                log.Info("PdfContentParser saved document in standard PDF format.");
            }
        }

        /// <summary>
        /// Builds a new document with one page per source page, at the same width and height. Each
        /// page holds only a PNG rendering of the source page drawn over the whole page, so text
        /// and form fields are not carried over as such. The document information is taken over
        /// from the input.
        /// </summary>
        public PdfFixedDocument PdfPageRenderer(PdfFixedDocument pdf)
        {
            PdfFixedDocument convertedPdfDocument = new Mivoza.Pdf.PdfFixedDocument();
            convertedPdfDocument.DocumentInformation = pdf.DocumentInformation;

            foreach (PdfPage page in pdf.Pages)
            {
                Mivoza.Pdf.Rendering.PdfPageRenderer pageRenderer = new Mivoza.Pdf.Rendering.PdfPageRenderer(page);

                using (MemoryStream ms = new MemoryStream())
                {
                    pageRenderer.ConvertPageToImage(300, ms, Mivoza.Pdf.Rendering.PdfPageImageFormat.Png);
                    // The stream is at its end after writing, so it is rewound before the image is
                    // read from it.
                    ms.Position = 0;
                    PdfPage convertedPage = convertedPdfDocument.Pages.Add();
                    convertedPage.Width = page.Width;
                    convertedPage.Height = page.Height;
                    PdfPngImage convertedPageImage = new PdfPngImage(ms);
                    convertedPage.Graphics.DrawImage(convertedPageImage, 0, 0, convertedPage.Width, convertedPage.Height);
                    ms.Dispose();
                }
            }

            return convertedPdfDocument;
        }

        #endregion
        
        #endregion
    }
}
