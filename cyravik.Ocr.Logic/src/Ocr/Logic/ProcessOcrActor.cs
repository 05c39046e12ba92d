/*
 * Runs Tesseract OCR on one page image per message and writes the result as a single-page PDF
 * named <guid>_<page>_ocr.pdf in the temp folder. The engine is kept between messages and is
 * replaced only when a message asks for another language; PostStop disposes it. After OCR the page
 * image is deleted. The same message then goes back to the sender, pointing at the new PDF, with
 * DeliverForMerge as its next step.
 */
using System;
using Akka.Actor;
using TesseractOCR;
using TesseractOCR.Enums;
using TesseractOCR.Renderers;
using IO = System.IO;

namespace cyravik.Ocr.Logic
{
    public class ProcessOcrActor : ReceiveActor
    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(ProcessOcrActor));
        /// <summary>
        /// The engine and the language it was built for are kept together so the check below can
        /// detect a language change.
        /// </summary>
        Engine _ocrEngine = null;
        string _ocrEngineLanguage = null;

        public ProcessOcrActor()
        {
            Receive<PageProgressMessage>(msg =>
            {
                _log.DebugFormat("{0}: ProcessOcr processing page {1}", msg.DocData.ProcessGuid, msg.PageNumber);

                try
                {
                    // The engine is made on the first message and kept while the requested
                    // language stays the same; a different language gets a new engine.
                    if (_ocrEngine == null || _ocrEngineLanguage != msg.DocData.StartMessage.Language)
                    {
                        if (_ocrEngine != null)
                        {
                            _ocrEngine.Dispose();
                            _ocrEngine = null;
                        }
                        _ocrEngine = StartEngine(msg.DocData.StartMessage.Language);
                        _ocrEngineLanguage = msg.DocData.StartMessage.Language;
                    }

                    Run(msg);
                }
                catch (Exception ex)
                {
                    ErrorMessage retMsg = new ErrorMessage()
                    {
                        Module = "ProcessOcr",
                        DocData = msg.DocData,
                        Error = ex
                    };
                    Sender.Tell(retMsg);
                }
            });
        }

        protected override void PostStop()
        {
            if (_ocrEngine != null)
            {
                _ocrEngine.Dispose();
                _ocrEngine = null;
            }
            base.PostStop();
        }

        private Engine StartEngine(string language)
        {
            // The Tesseract data folder is looked up through TesseractConfigHelper on every call,
            // which throws if no tessdata folder is found.
            return new Engine(TesseractConfigHelper.TesseractDataPath, language, EngineMode.Default);
        }

        private void Run(PageProgressMessage msg)
        {
            var bakFilePath = IO.Path.GetTempPath();

            var ocrPagePdf = IO.Path.Combine(bakFilePath, string.Format("{0}_{1}_ocr.pdf", msg.DocData.ProcessGuid, msg.PageNumber));
            // The base name, for example <guid>_2_ocr, serves as both the document title and the
            // page name.
            var ocrPageFn = IO.Path.GetFileNameWithoutExtension(new IO.FileInfo(ocrPagePdf).Name);

            bool ocrAndPrepare;

            // Only the two image-only PDF formats pass true to the renderer; any other format,
            // such as TIFF input, passes false.
            switch (msg.DocData.OriginalFileFormat)
            {
                case FileFormat.PdfUndefined:
                case FileFormat.PdfScannedBw:

                    ocrAndPrepare = true;
                    break;
                default:

                    ocrAndPrepare = false;
                    break;
            }

            // The renderer is given the output path without its four-character .pdf extension,
            // while the full ocrPagePdf is what is handed on afterwards.
            var ocrPagePdfPathWithoutExt = ocrPagePdf.Substring(0, ocrPagePdf.Length - 4);

            // The using blocks dispose in reverse order, so the page is added and released before
            // the document is ended and the renderer is closed.
            using (var pdfResult = Result.CreatePdfRenderer(ocrPagePdfPathWithoutExt, TesseractConfigHelper.TesseractDataPath, ocrAndPrepare))
            using (var img = TesseractOCR.Pix.Image.LoadFromFile(msg.PageImageFilename))
            using (pdfResult.BeginDocument(ocrPageFn))
            using (var page = _ocrEngine.Process(img, ocrPageFn))
            {
                pdfResult.AddPage(page);
            }

            // The image is deleted only after OCR succeeds; if any earlier step throws, the image
            // stays in place.
            IO.File.Delete(msg.PageImageFilename);

            msg.PageImageFilename = null;
            msg.PagePdfFilename = ocrPagePdf;
            msg.NextStep = PageProgressMessage.PageProcessingStep.DeliverForMerge;
            Sender.Tell(msg);
        }
    }
}
