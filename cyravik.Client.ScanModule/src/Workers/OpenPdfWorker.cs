/*
 * Splits a PDF into one temporary single-page PDF per page and appends a page record for each to a
 * shared collection, reporting progress through an optional BackgroundWorker. OpenPdfFile reads
 * the source through a read stream and, for each page index, extracts that page, copies the file
 * attachments of the source into a new document, saves it under a unique temp name and hands the
 * record to PdfHelper and ImageHelper. Records are added on the UI thread in page order.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using cyravik.Client.ScanModule.Models;
using System.Windows.Threading;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using cyravik.Client.ScanModule.Helpers;

namespace cyravik.Client.ScanModule.Workers
{
    public class OpenPdfWorker
    {
        #region Private Members
        //-------------------------------------------------------------------------
        // Class members
        //-------------------------------------------------------------------------
        string _pdfNetSerialNumber = "YOUR-PDF-LICENSE-KEY";
        private BackgroundWorker _bw = null;
        private ObservableCollection<SinglePage> _pageCollection = null;
        private int _pageCount = 0;
        private FileInfo _fi = null;
        #endregion

        #region Construction/Destruction
        //-------------------------------------------------------------------------
        // Construction / Destruction
        //-------------------------------------------------------------------------
        public OpenPdfWorker(BackgroundWorker bw, FileInfo fiOpenFile, ObservableCollection<SinglePage> pageCollection)
        {
            _bw = bw;
            _pageCollection = pageCollection;
            _fi = fiOpenFile;

        }
        #endregion

        #region Methods
        //-------------------------------------------------------------------------
        //  Methods
        //-------------------------------------------------------------------------
        public void OpenPdfFile( )
        {
            PdfFile mainPdfFile = null;
            PdfPage extractedPdfPage = null;

            try
            {
                // FileShare.ReadWrite lets the source be opened even while another process holds
                // it open for writing.
                using (FileStream mainFs = new FileStream(_fi.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    try
                    {
                        mainPdfFile = new PdfFile(mainFs);
                        // A page count of zero skips the loop, so the collection is left unchanged
                        // and no progress is reported.
                        _pageCount = mainPdfFile.PageCount;
                        for (int i = 0; i < _pageCount; i++)
                        {
                            // Each page gets its own unique .pdf name in the scan temp folder, and
                            // that name becomes the record's SourceFile.
                            string tempPdfFileName = clsHelper.GetUniqueFileName(
                                clsHelper.GetScanTempPath(), ".pdf");
                            
                            SinglePage addedPage = new SinglePage()
                            {
                                PageType = PageTypes.Pdf,
                                SourceFile = tempPdfFileName,
                            };

                            extractedPdfPage = mainPdfFile.ExtractPage(i);
                            // Attachments are read from the source on every pass, so each
                            // single-page file carries all of the original's attachments.
                            PdfDocumentFileAttachmentCollection attachments = mainPdfFile.ExtractFileAttachments();

                            PdfFixedDocument singlePageDoc = new PdfFixedDocument();
                            foreach (PdfDocumentFileAttachment att in attachments)
                            {
                                singlePageDoc.FileAttachments.Add(att);
                            }
                            singlePageDoc.Pages.Add(extractedPdfPage);
                            singlePageDoc.Save(tempPdfFileName);
                            // The helpers run only after Save, so the file named by SourceFile
                            // already exists when they receive the record.
                            PdfHelper ph = new PdfHelper(addedPage);
                            ph.GenerateLargeImage();
                            ImageHelper ih = new ImageHelper(addedPage);
                            ih.GenerateThumbnail();

                            // Invoke waits for the UI thread, and PageNumber is set from the
                            // collection count inside the same delegate, so it equals the page's
                            // 1-based position right after the add.
                            Application.Current.Dispatcher.Invoke(
                                DispatcherPriority.Background, new Action(() => { _pageCollection.Add(addedPage); addedPage.PageNumber = _pageCollection.Count; }));

                            if (_bw != null)
                            {
                                // PageCounter is the zero-based loop index, so the first page
                                // reports 0 of TotalPages.
                                _bw.ReportProgress(0, new BatchPageEventArgs() { PageCounter = i, TotalPages = _pageCount });
                            }                            
                        }
                    }
                    finally
                    {
                        mainFs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
