/*
 * Opens a PDF, records its page count, classifies it by its first page, then splits it for the
 * rest of the pipeline. If the first page has extractable text, the whole document is marked
 * PdfWithText. Text is then gathered here from every page's annotations, form fields and content,
 * a thumbnail is rendered from page 0, and a single FinalizeProcessMessage goes back to the
 * sender. Otherwise every page is rendered to a PNG in the temp folder and announced with its own
 * PageProgressMessage, with OSD as the next step, and finishing is left to the later merge.
 * Exceptions go back to the sender as an ErrorMessage.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Akka.Actor;
using Mivoza.Pdf;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Rendering;
using IO = System.IO;

namespace cyravik.Ocr.Logic
{
    public class PdfSplitterActor : ReceiveActor
    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(PdfSplitterActor));

        public PdfSplitterActor()
        {
            Receive<SplitDocMessage>(msg =>
            {
                _log.InfoFormat("{0}: PdfSplitter starts processing doc {1}", msg.DocData.ProcessGuid, msg.DocData.OriginalFilename);

                try
                {
                    Run(msg);
                }
                catch (Exception ex)
                {
                    ErrorMessage retMsg = new ErrorMessage()
                    {
                        Module = "PdfSplitter",
                        DocData = msg.DocData,
                        Error = ex
                    };
                    Sender.Tell(retMsg);
                }
            });
        }

        private void Run(SplitDocMessage msg)
        {
            var bakFilePath = IO.Path.GetTempPath();

            StringBuilder sbText = new StringBuilder();

            using (FileStream fileStream = new FileStream(msg.DocData.OriginalFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                PdfFixedDocument pdfFixedDocument = new PdfFixedDocument(fileStream);
                // PageCount must be set before any page message is sent, since the merge waits for
                // exactly this many pages.
                msg.DocData.PageCount = pdfFixedDocument.Pages.Count;

                PdfContentExtractionContext context = new PdfContentExtractionContext();
                // Classification looks at page 0 alone and decides how every page is handled, so a
                // document with a text first page followed by scanned pages is treated entirely as
                // text.
                PdfContentExtractor extractor = new PdfContentExtractor(pdfFixedDocument.Pages[0]);

                // pdfPageText is reused below to hold each page's extracted text.
                string pdfPageText = extractor.ExtractText(context);
                if (!string.IsNullOrEmpty(pdfPageText))
                {
                    msg.DocData.OriginalFileFormat = FileFormat.PdfWithText;
                }
                else
                {
                    var contentImages = extractor.ExtractImages(false);

                    // Exactly one 1-bit Flate image (Mivoza: Raw) on the first page counts as a black-and-white
                    // scan; any other image-only layout counts as undefined, and both are sent to
                    // OCR.
                    if (contentImages.Count == 1 && contentImages[0].ImageFormat == PdfVisualImageFormat.Raw && contentImages[0].BitsPerComponent == 1)
                    {
                        msg.DocData.OriginalFileFormat = FileFormat.PdfScannedBw;
                    }
                    else
                    {
                        msg.DocData.OriginalFileFormat = FileFormat.PdfUndefined;
                    }
                }

                _log.InfoFormat("{0}: PdfSplitter detected doc format {1}", msg.DocData.ProcessGuid, msg.DocData.OriginalFileFormat);

                for (var ctr = 0; ctr < pdfFixedDocument.Pages.Count; ctr++)
                {
                    _log.DebugFormat("{0}: PdfSplitter separating page {1}", msg.DocData.ProcessGuid, ctr);

                    extractor = new PdfContentExtractor(pdfFixedDocument.Pages[ctr]);
                    // This stays null on the text path, and the check after the switch uses that
                    // to tell the two paths apart.
                    String imageFilename = null;

                    switch (msg.DocData.OriginalFileFormat)
                    {
                        case FileFormat.PdfWithText:

                            PdfAnnotationCollection annotations = pdfFixedDocument.Pages[ctr].Annotations;
                            // In each page's text, annotation contents come first, then form field
                            // values, then the page's extracted content text.
                            foreach (PdfAnnotation annotation in annotations)
                            {
                                if (!string.IsNullOrEmpty(annotation.Contents))
                                {
                                    sbText.AppendLine(annotation.Contents);
                                }
                            }

                            // get the form fields collection.
                            PdfFieldCollection fields = pdfFixedDocument.Pages[ctr].Fields;

                            foreach (PdfField field in fields)
                            {
                                // Handle a textbox.
                                if (field is PdfTextBoxField)
                                {
                                    String value = (field as PdfTextBoxField).Text;
                                    if (!string.IsNullOrEmpty(value)) sbText.AppendLine(value);
                                }

                                // Hanlde a combobox.
                                if (field is PdfListBoxField || field is PdfComboBoxField)
                                {
                                    // List box and combo box values are kept only when the value
                                    // is a non-empty string; any other value type is skipped.
                                    if (field.Value is String && !string.IsNullOrEmpty(field.Value as String))
                                    {
                                        sbText.AppendLine(field.Value as String);
                                    }
                                }
                            }

                            // Only page 0 yields a thumbnail, rendered to PNG in memory and handed
                            // to the shared thumbnail helper.
                            if (ctr == 0)
                            {
                                _log.DebugFormat("{0}: PdfSplitter generating thumbnail of first page", msg.DocData.ProcessGuid);

                                var thumbPageRenderer = new PdfPageRenderer(pdfFixedDocument.Pages[ctr]);

                                using (var mStream = new MemoryStream())
                                {
                                    thumbPageRenderer.ConvertPageToImage(Convert.ToDouble(200), mStream, PdfPageImageFormat.Png);
                                    mStream.Position = 0;
                                    using (var bmp1 = new Bitmap(Image.FromStream(mStream)))
                                    {
                                        msg.DocData.Thumbnail = IExtractor.DocumentServices.CommonThumbnailHelper.GetThumbnailForPage(bmp1);
                                    }
                                }
                            }

                            break;

                        case FileFormat.PdfUndefined:
                        case FileFormat.PdfScannedBw:

                            var pdfPageRenderer = new PdfPageRenderer(pdfFixedDocument.Pages[ctr]);
                            var imgFormat = PdfPageImageFormat.Png;
                            // Images are named <guid>_<page>.png, for example <guid>_0.png for the
                            // first page, so the files of different documents stay apart.
                            imageFilename = IO.Path.Combine(bakFilePath, string.Format("{0}_{1}.png", msg.DocData.ProcessGuid, ctr));

                            // CreateNew throws if that file already exists, which ends the split
                            // through the error handler.
                            using (var pdfImgFile = new FileStream(imageFilename, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                            {
                                pdfPageRenderer.ConvertPageToImage(Convert.ToDouble(200), pdfImgFile, imgFormat);
                                pdfImgFile.Flush();
                                pdfImgFile.Close();
                            }

                            break;
                    }

                    // Each rendered page is sent on for orientation detection as soon as it is
                    // written, so later actors can start before this loop finishes.
                    if (!string.IsNullOrEmpty(imageFilename))
                    {
                        PageProgressMessage srMsg = new PageProgressMessage()
                        {
                            DocData = msg.DocData,
                            PageNumber = ctr,
                            PagePdfFilename = null,
                            PageImageFilename = imageFilename,
                            PageText = null,
                            NextStep = PageProgressMessage.PageProcessingStep.Osd
                        };
                        Sender.Tell(srMsg);
                    }
                    else if (!String.IsNullOrEmpty(pdfPageText = extractor.ExtractText(new PdfContentExtractionContext())))
                    {
                        sbText.AppendLine(pdfPageText);
                    }
                }

                fileStream.Close();
            }

            // Scanned and undefined documents are not finalised here; that happens once their
            // pages have been merged.
            if (msg.DocData.OriginalFileFormat == FileFormat.PdfWithText)
            {
                msg.DocData.FulltextContent = sbText.ToString();
                FinalizeProcessMessage spMsg = new FinalizeProcessMessage()
                {
                    DocData = msg.DocData
                };
                Sender.Tell(spMsg);
            }
        }
    }
}
