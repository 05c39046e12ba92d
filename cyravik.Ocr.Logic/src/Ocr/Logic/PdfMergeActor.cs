/*
 * Builds the final PDF for documents routed to merge. Page messages are collected per job guid
 * until every index from 0 to PageCount-1 is present. The output is then built in page order: a
 * page's own PDF file is appended and its text, annotation contents and form field values are
 * collected; otherwise its image file is drawn over a new blank page. The PDF is saved under the
 * temp directory, the collected text goes into DocData, the catalog entry is removed, and a
 * FinalizeProcessMessage goes back to the sender. Any exception instead returns an ErrorMessage
 * that carries the merge object, so job control can delete the page files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

using Akka.Actor;

using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Annotations;

using Mivoza.Pdf.Forms;


namespace cyravik.Ocr.Logic
{
    public class PdfMergeActor : ReceiveActor
    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(PdfMergeActor));

        /// <summary>
        /// Holds one entry per job that is still collecting pages. An entry is removed only after a
        /// successful merge.
        /// </summary>
        private Dictionary<Guid, DocMergeProcessObject> _processCatalog = new Dictionary<Guid, DocMergeProcessObject>();

        public PdfMergeActor()
        {
            base.Receive<PageProgressMessage>(msg =>
            {
                _log.DebugFormat("{0}: PdfMerge processing page {1}", msg.DocData.ProcessGuid, msg.PageNumber);

                // Pages can arrive in any order from the two-routee pools. Whichever page of a job
                // arrives first creates the entry.
                if (!_processCatalog.ContainsKey(msg.DocData.ProcessGuid))
                {
                    _processCatalog[msg.DocData.ProcessGuid] = new DocMergeProcessObject()
                    {
                        DocData = msg.DocData,
                        PageProgressDictionary = new Dictionary<int, PageProgressMessage>()
                    };
                }

                DocMergeProcessObject mergeProcessObject = _processCatalog[msg.DocData.ProcessGuid];

                try
                {
                    // Every failure inside Run, including file access and PDF errors, becomes an
                    // ErrorMessage instead of an actor crash.
                    Run(msg, mergeProcessObject);
                }
                catch (Exception e)
                {
                    ErrorMessage errorMessage = new ErrorMessage()
                    {
                        Module = "PdfMerge",
                        DocData = msg.DocData,
                        Error = e,
                        MergeProcessObject = mergeProcessObject
                    };

                    // MergeProcessObject lets JobControlActor find and delete the page files
                    // collected so far.
                    Sender.Tell(errorMessage);
                }
            }
            );
        }

        private void Run(PageProgressMessage msg, DocMergeProcessObject mergeProcessObject)
        {
            // Stored before the completeness check, so the page that completes the set triggers
            // the merge in the same call.
            mergeProcessObject.PageProgressDictionary[msg.PageNumber] = msg;

            // when last page is reached
            bool allPagesFinished = true;
            // With PageCount 3 and pages 0 and 2 stored, index 1 is missing and the actor waits
            // for it. With PageCount 0 the loop never runs and the first message triggers the
            // merge.
            for (int ii = 0; ii < msg.DocData.PageCount; ii++)
            {
                if (!mergeProcessObject.PageProgressDictionary.ContainsKey(ii))
                {
                    allPagesFinished = false;
                    break;
                }
            }

            if (allPagesFinished)
            {
                StringBuilder sbContents = new StringBuilder();


                // new PDF document
                PdfFixedDocument pdfDoc = new PdfFixedDocument();

                // append all the pages (sequentially)
                for (int ii = 0; ii < msg.DocData.PageCount; ii++)
                {
                    // Lookup is by loop index, so the output follows page order whatever the
                    // arrival order.
                    string pdfPageFilename = mergeProcessObject.PageProgressDictionary[ii].PagePdfFilename;

                    if (!string.IsNullOrEmpty(pdfPageFilename) && File.Exists(pdfPageFilename))
                    {
                        using (FileStream fs = new FileStream(pdfPageFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // Pages[ii] below is read as the page just appended. That holds while
                            // each earlier step added one page.
                            pdfDoc.AppendFile(fs);
                            fs.Close();
                        }

                        // The page file is deleted once its content is inside pdfDoc.
                        File.Delete(pdfPageFilename);

                        PdfContentExtractor pdfContentExtractor = new PdfContentExtractor(pdfDoc.Pages[ii]);
                        // Each page's text is added as its own line, followed by its annotation
                        // and field texts.
                        sbContents.AppendLine(pdfContentExtractor.ExtractText());

                        PdfAnnotationCollection annotationsCollection = pdfDoc.Pages[ii].Annotations;
                        foreach (PdfAnnotation annotation in annotationsCollection)
                        {
                            if (!String.IsNullOrEmpty(annotation.Contents))
                            {
                                sbContents.AppendLine(annotation.Contents);
                            }
                        }

                        PdfFieldCollection fieldCollection = pdfDoc.Pages[ii].Fields;
                        foreach (PdfField field in fieldCollection)
                        {
                            if (field is PdfTextBoxField)
                            {
                                string text = (field as PdfTextBoxField).Text;
                                if (!String.IsNullOrEmpty(text))
                                    sbContents.AppendLine(text);
                            }

                            // List box and combo box values count only when Value is a non-empty
                            // string.
                            if ((field is PdfListBoxField) || (field is PdfComboBoxField))
                            {
                                if ((field.Value is string) && !String.IsNullOrEmpty(field.Value as string))
                                {
                                    sbContents.AppendLine(field.Value as string);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no page PDF, image formats are drawn onto a new page at 0,0 using
                        // the page's full width and height, so they add no text. A page of any
                        // other format that has no page PDF adds no page here.
                        if (msg.DocData.OriginalFileFormat == FileFormat.Tif)
                        {
                            string tifPageFilename = mergeProcessObject.PageProgressDictionary[ii].PageImageFilename;

                            using (FileStream fs = new FileStream(tifPageFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                PdfTiffImage imageXO = new PdfTiffImage(fs, 0);

                                PdfPage page = pdfDoc.Pages.Add();
                                page.Graphics.DrawImage(imageXO, 0, 0, page.Width, page.Height);

                                fs.Close();
                            }
                            File.Delete(tifPageFilename);
                        }
                        else if ((msg.DocData.OriginalFileFormat == FileFormat.Jpg) || (msg.DocData.OriginalFileFormat == FileFormat.Bmp) || (msg.DocData.OriginalFileFormat == FileFormat.Png))
                        {
                            string jpgPageFilename = mergeProcessObject.PageProgressDictionary[ii].PageImageFilename;

                            using (FileStream fs = new FileStream(jpgPageFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                PdfImage imageXO = PdfImage.Load(fs);

                                PdfPage page = pdfDoc.Pages.Add();
                                page.Graphics.DrawImage(imageXO, 0, 0, page.Width, page.Height);

                                fs.Close();
                            }
                            File.Delete(jpgPageFilename);
                        }
                    }
                }
                // end pdf page loop


                // save pdf document
                msg.DocData.PreviewFilename = Path.GetTempPath() + msg.DocData.ProcessGuid.ToString() + ".pdf";
                // The preview PDF is written to the temp directory plus "<guid>.pdf". After that,
                // FulltextContent is set, the catalog entry is removed, and the finalize reply
                // carries both through DocData.
                using (FileStream fsOut = new FileStream(msg.DocData.PreviewFilename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    pdfDoc.Save(fsOut, true);
                    fsOut.Close();
                }


                // save full text
                msg.DocData.FulltextContent = sbContents.ToString();


                // remove process from control
                _processCatalog.Remove(msg.DocData.ProcessGuid);

                // inform success
                Sender.Tell(new FinalizeProcessMessage() { DocData = msg.DocData } );
            }
        }
    }
}
