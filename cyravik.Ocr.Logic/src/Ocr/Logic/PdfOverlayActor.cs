/*
 * Merges OCR results back into the original PDF once every page of a document has been processed.
 * Page messages arrive one at a time and are collected per process GUID in _processCatalog. Only
 * when pages 0 to PageCount-1 are all present does Run open the original, draw each page's OCR
 * output over it, gather the full text, render a first-page thumbnail and save the result as a
 * preview PDF in the temp folder. It then drops the catalog entry and replies with a
 * FinalizeProcessMessage. An exception is reported to the sender as an ErrorMessage that carries
 * the collected merge state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Akka.Actor;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using IO = System.IO;

namespace cyravik.Ocr.Logic
{
    public class PdfOverlayActor : ReceiveActor
    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(PdfOverlayActor));
        /// <summary>
        /// Pending merges keyed by process GUID; an entry lives from the first page message of a
        /// document until its merge completes.
        /// </summary>
        Dictionary<Guid, DocMergeProcessObject> _processCatalog = new Dictionary<Guid, DocMergeProcessObject>();

        public PdfOverlayActor()
        {
            Receive<PageProgressMessage>(msg =>
            {
                _log.DebugFormat("{0}: PdfOverlay processing page {1}", msg.DocData.ProcessGuid, msg.PageNumber);

                // The first page to arrive for a GUID creates the entry, and that message's
                // DocData is the one used for the merge.
                if (!_processCatalog.ContainsKey(msg.DocData.ProcessGuid))
                {
                    _processCatalog[msg.DocData.ProcessGuid] = new DocMergeProcessObject()
                    {
                        DocData = msg.DocData,
                        PageProgressDictionary = new Dictionary<int, PageProgressMessage>()
                    };
                }

                var mergeProcessObject = _processCatalog[msg.DocData.ProcessGuid];

                try
                {
                    Run(msg, mergeProcessObject);
                }
                catch (Exception ex)
                {
                    ErrorMessage retMsg = new ErrorMessage()
                    {
                        Module = "PdfOverlay",
                        DocData = msg.DocData,
                        Error = ex,
                        MergeProcessObject = mergeProcessObject
                    };
                    Sender.Tell(retMsg);
                }
            });
        }

        private void Run(PageProgressMessage msg, DocMergeProcessObject mergeProcessObject)
        {
            // Storing by page number means a repeated page replaces the earlier message instead of
            // counting twice.
            mergeProcessObject.PageProgressDictionary[msg.PageNumber] = msg;

            bool condition = true;
            // The document is complete only when every index from 0 to PageCount-1 has a message;
            // with three pages and only pages 0 and 2 received, index 1 is missing and nothing is
            // merged yet.
            for (int ctr = 0; ctr < msg.DocData.PageCount; ctr++)
            {
                if (!mergeProcessObject.PageProgressDictionary.ContainsKey(ctr))
                {
                    condition = false;
                    break;
                }
            }

            if (condition)
            {
                PdfFixedDocument pdfFixedDocument = null;
                StringBuilder sb = new StringBuilder();

                using (var originalFileStream = new FileStream(mergeProcessObject.DocData.OriginalFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    pdfFixedDocument = new PdfFixedDocument(originalFileStream);
                    originalFileStream.Close();
                }

                for (int page = 0; page < msg.DocData.PageCount; page++)
                {
                    var pageProgress = mergeProcessObject.PageProgressDictionary[page];

                    // Only pages that went through OCR have a page PDF; all other pages keep the
                    // original content untouched.
                    if (!String.IsNullOrEmpty(pageProgress.PagePdfFilename) && File.Exists(pageProgress.PagePdfFilename))
                    {
                        PdfPageContent pageContent = null;
                        PdfPageInfo pageInfo = null;

                        using (var ocrPageStream = new FileStream(pageProgress.PagePdfFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            PdfFile pdfFile = new PdfFile(ocrPageStream);
                            pageInfo = pdfFile.ExtractPageInfo(0);
                            pageContent = pdfFile.ExtractPageContent(0, false, false);
                            ocrPageStream.Close();
                        }

                        PdfPage targetPage = pdfFixedDocument.Pages[page];

                        if (pageProgress.TextOrientation > 0)
                        {
                            // The page is turned back by the angle detected for its image:
                            // Rotation 0 with TextOrientation 90 gives -90, which wraps to 270.
                            int pageRotation = targetPage.Rotation - pageProgress.TextOrientation;
                            if (pageRotation < 0) pageRotation += 360;
                            targetPage.Rotation = pageRotation;
                        }

                        // The single OCR page is drawn as a form over the whole target page,
                        // scaled to the page's width and height.
                        targetPage.Graphics.DrawFormXObject(pageContent, 0.0, 0.0, targetPage.Width, targetPage.Height);

                        File.Delete(pageProgress.PagePdfFilename);

                        PdfContentExtractor contentExtractor = new PdfContentExtractor(pdfFixedDocument.Pages[page]);
                        // Text is read from the merged page, so it includes the OCR layer drawn
                        // just above.
                        sb.AppendLine(contentExtractor.ExtractText());
                    }
                    else
                    {
                        // A page without OCR output may still have its split image in the temp
                        // folder, and that image is removed here.
                        if (File.Exists(pageProgress.PageImageFilename)) File.Delete(pageProgress.PageImageFilename);
                    }

                    // The thumbnail is rendered from page 0 after it has been merged and replaces
                    // any thumbnail set earlier.
                    if (page == 0)
                    {
                        _log.DebugFormat("{0}: PdfOverlay generating thumbnail of first page", msg.DocData.ProcessGuid);

                        var pdfPageRenderer = new PdfPageRenderer(pdfFixedDocument.Pages[page]);

                        using (var mStream = new MemoryStream())
                        {
                            pdfPageRenderer.ConvertPageToImage(Convert.ToDouble(200), mStream, PdfPageImageFormat.Png);
                            mStream.Position = 0;
                            using (var bmp1 = new Bitmap(Image.FromStream(mStream)))
                            {
                                msg.DocData.Thumbnail = IExtractor.DocumentServices.CommonThumbnailHelper.GetThumbnailForPage(bmp1);
                            }
                        }
                    }
                }

                // The preview is written as <temp>/<guid>.pdf, overwriting any earlier file of
                // that name.
                msg.DocData.PreviewFilename = IO.Path.GetTempPath() + msg.DocData.ProcessGuid.ToString() + ".pdf";

                using (var previewfile = new FileStream(msg.DocData.PreviewFilename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    pdfFixedDocument.Save(previewfile, true);
                    previewfile.Close();
                }

                msg.DocData.FulltextContent = sb.ToString();
                // Removing the entry after saving lets a later message with the same GUID start a
                // new merge.
                _processCatalog.Remove(msg.DocData.ProcessGuid);
                Sender.Tell(new FinalizeProcessMessage() { DocData = msg.DocData });
            }
        }
    }
}
