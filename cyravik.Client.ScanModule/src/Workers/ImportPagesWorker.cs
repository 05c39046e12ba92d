/*
 * Writes the selected pages into TIF or PDF files in the import folder and removes them from the
 * shared page collection as it goes. ImportPages removes each selected page on the UI dispatcher
 * and opens a new output file either once (Create mode) or at each first document page. It appends
 * the page via tiffcp or the PDF writer, then deletes the page's source, thumbnail and large
 * image. A local cleanup function closes the current output before the next file starts and once
 * more after the loop, and every created file name is collected in DestinationFileNames for the
 * caller.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using cyravik.Client.ScanModule.Helpers;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModuleCommon;
using System;
using System.Linq;
using cyravik.Client.ScanModule.Properties;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

namespace cyravik.Client.ScanModule.Workers
{
    public class ImportPagesWorker
    {
        private BackgroundWorker _bw = null;
        private int _pageCount = 0;
        private int _totalPages = 0;

        private ObservableCollection<SinglePage> _pageCollection = null;

        /// <summary>
        /// The list grows by one entry per output file and is not cleared by ImportPages, so names
        /// from earlier calls on the same instance remain.
        /// </summary>
        private List<string> _destinationFileNames = new List<string>();

        public ImportPagesWorker(BackgroundWorker bw, ObservableCollection<SinglePage> pageCollection)
        {
            _bw = bw;
            _pageCollection = pageCollection;
        }

        public ImportMode Mode { get; set; }

        internal List<string> DestinationFileNames
        {
            get { return _destinationFileNames; }
        }

        /// <summary>
        /// Builds a name such as "&lt;resource text&gt; &lt;date&gt; &lt;time&gt; Dokument 2", with
        /// slashes and colons replaced by hyphens because both are invalid in Windows file names.
        /// Formats other than TIF and PDF get a null extension.
        /// </summary>
        private string GetDestinationFileName(ScanModuleConfiguration.OutputFormat format, int documentCount)
        {
            string filename = string.Format(
                "{0} {1} {2} Dokument {3}",
                Resources.DefaultFileNameWithTime,
                DateTime.Today.ToShortDateString().Replace("/", "-"),
                DateTime.Now.ToShortTimeString().Replace(":", "-"),
                documentCount
            );

            string fileExtension = null;
            if (format == ScanModuleConfiguration.OutputFormat.TIF)
                fileExtension = ".tif";
            else if (format == ScanModuleConfiguration.OutputFormat.PDF)
                fileExtension = ".pdf";

            return clsHelper.GetUniqueFileName(
                clsHelper.GetDvImportPath(),
                filename,
                fileExtension
            );
        }

        /// <summary>
        /// In Create mode all selected pages go into one file. In other modes a new file starts
        /// at every first document page.
        /// </summary>
        public void ImportPages(ScanModuleConfiguration.OutputFormat outputFormat, ImportMode mode)
        {
            this.Mode = mode;
            this._pageCount = 0;
            this._totalPages = 0;
            // dcCounter numbers the output files from 1 and supplies the Dokument number in each
            // file name.
            var dcCounter = 0;
            string destinationFileName = null;

            foreach (var sp in this._pageCollection)
            {
                if (sp.IsSelected)
                    this._totalPages++;
            }

            // Only one of these is used, depending on outputFormat; both being null means no
            // output file is open yet.
            TifToPdf tifToPdf = null;
            FileInfo fiTargetTif = null;

            // inner local function for synchronous removing
            void removePageFromPageCollection(int i) => this._pageCollection.RemoveAt(i);

            // inner local function to clean up
            void toCleanUp()
            {
                // toCleanUp closes the current output. For TIF only the FileInfo is dropped, since
                // each page is written by its own tiffcp call; for PDF the document is finished.
                // Leaving both null makes the next selected page start a new file.
                if (outputFormat == ScanModuleConfiguration.OutputFormat.TIF)
                {
                    // Clean memory -_-
                    // Otherwise some other module may hang at startup.
                    // This may happen, if selected pages consists of 300 plus pages.
                    if (fiTargetTif != null)
                    {
                        fiTargetTif = null;
                    }
                }
                else if (outputFormat == ScanModuleConfiguration.OutputFormat.PDF)
                {
                    if (tifToPdf != null)
                    {
                        // This is the only place where an open PDF is finished, so it must run
                        // before tifToPdf is dropped or replaced.
                        tifToPdf.FinishPdfADocument();
                        tifToPdf = null;
                    }
                }
            }

            /// <summary>
            /// repeat to create new target file name until all pages are
            /// processed
            /// </summary>
            for (int i = 0; i < this._pageCollection.Count;)
            {
                if (i >= this._pageCollection.Count)
                    break;

                // Unselected pages stay in the collection and are stepped over; selected pages are
                // removed, so i advances only here.
                if (!this._pageCollection[i].IsSelected)
                {
                    i++;
                    continue;
                }

                // sp is taken before the removal below, while index i still refers to it. The
                // dispatcher call blocks until the UI thread has removed the page, so Count and
                // index i are current when the loop checks them again.
                var sp = this._pageCollection[i];

                // the page is removed, so the next page moves up to index i
                Application.Current.Dispatcher.Invoke(
                    DispatcherPriority.Background,
                    new Action(() => removePageFromPageCollection(i))
               );

                this._pageCount++;
                if (this._bw != null)
                {
                    // PageIndexInThumbnailList is the index the page held before it was removed.
                    this._bw.ReportProgress(
                        0,
                        new BatchPageEventArgs
                        {
                            PageCounter = this._pageCount,
                            TotalPages = this._totalPages,
                            PageIndexInThumbnailList = i
                        }
                    );
                }

                // clean up and get destination file name
                if ((tifToPdf == null && fiTargetTif == null)
                  || (mode != ImportMode.Create
                     && sp.IsDocumentPage && sp.IsFirstDocumentPage))
                {
                    // A new file starts when no output is open yet or, outside Create mode, at a
                    // first document page. The previous output is closed before the name is taken.
                    toCleanUp();
                    dcCounter++;
                    // Example: outside Create mode, with first document pages at the 1st and 4th
                    // selected page, pages 1 to 3 go to the file numbered 1 and pages 4 onward to
                    // file 2; in Create mode all pages go to file 1.
                    destinationFileName = GetDestinationFileName(outputFormat, dcCounter);
                    this._destinationFileNames.Add(destinationFileName);
                }

                if (outputFormat == ScanModuleConfiguration.OutputFormat.TIF)
                {
                    string tempTiffToImport = null;
                    switch (sp.PageType)
                    {
                        case PageTypes.Tif:
                            // TIFF pages are copied directly. PDF and PNG pages are taken from the
                            // rendered large image, converted to a temporary TIFF. The finally
                            // below deletes only that temporary TIFF, never the source itself.
                            tempTiffToImport = sp.SourceFile;
                            break;
                        case PageTypes.Pdf:
                        case PageTypes.Png:
                            // Render thumbnail images rotated
                            tempTiffToImport = GetTifFromImage(sp.LargeImageFile);
                            break;
                    }

                    try
                    {
                        // One FileInfo is created per output file, and later pages call Refresh
                        // because FileInfo caches Exists and Length from its first read. Without
                        // the refresh, the file written by the first page would still look
                        // missing.
                        if (fiTargetTif == null)
                        {
                            fiTargetTif = new FileInfo(destinationFileName);
                        }
                        else
                        {
                            fiTargetTif.Refresh();
                        }

                        var args = new List<string>();
                        // The first page creates the TIFF. Once the file exists with content, -a
                        // makes tiffcp append instead of overwrite.
                        if (fiTargetTif.Exists && fiTargetTif.Length > 0)
                            args.Add("-a");
                        args.Add(tempTiffToImport);
                        args.Add(destinationFileName);

                        // here comes the main action
                        BitMiracle.TiffCP.Program.Main(args.ToArray());
                    }
                    finally
                    {
                        if (tempTiffToImport != sp.SourceFile && File.Exists(tempTiffToImport)) File.Delete(tempTiffToImport);
                    }
                }
                else if (outputFormat == ScanModuleConfiguration.OutputFormat.PDF)
                {
                    // The PDF writer is opened on the first page of each output file and stays
                    // open until toCleanUp finishes it.
                    if (tifToPdf == null)
                    {
                        //create output file like: "c:\test.pdf"
                        tifToPdf = new TifToPdf(destinationFileName, false);

                        //create a new Pdf document
                        tifToPdf.StartPdfADocument();
                    }

                    switch (sp.PageType)
                    {
                        case PageTypes.Pdf:
                            tifToPdf.AppendPdf(sp.SourceFile);
                            break;
                        case PageTypes.Tif:
                        case PageTypes.Png:
                            tifToPdf.AppendImage(sp.SourceFile, sp.PageType == PageTypes.Png ? ImageType.PNG : ImageType.TIFF);
                            break;
                    }
                }

                // cleanup
                var fiSp = new FileInfo(sp.SourceFile);
                if (fiSp.Exists)
                    FileSystemHelper.TryFileDelete(fiSp);

                var fiSpTh = new FileInfo(sp.ThumbnailFile);
                if (fiSpTh.Exists)
                    FileSystemHelper.TryFileDelete(fiSpTh);

                var fiSpLg = new FileInfo(sp.LargeImageFile);
                if (fiSpLg.Exists)
                    FileSystemHelper.TryFileDelete(fiSpLg);
            }
            // This final call finishes the last PDF, which no later first page would close.
            toCleanUp();
        }

        /// <summary>
        /// Converts a rendered image into a TIFF at a fresh temporary path and returns that path;
        /// the caller deletes the file after copying it.
        /// </summary>
        private string GetTifFromImage(string imageFile)
        {
            string tempDocumentFileName = Path.GetTempFileName();
            using (Image im = Image.FromFile(imageFile))
            {
                // 1-bit images use CCITT Group 4, which GDI+ applies only to bilevel images; all
                // other pixel formats use LZW.
                if (im.PixelFormat == PixelFormat.Format1bppIndexed)
                {
                    // Save as tiff with CCITT4 compression
                    using (System.IO.FileStream fs = new System.IO.FileStream(tempDocumentFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        // First throws if no encoder with MIME type image/tiff is registered.
                        var tiffImageCodecInfo = ImageCodecInfo.GetImageEncoders().First(i => i.MimeType == "image/tiff");
                        var tiffEncoderParameters = new EncoderParameters(1);
                        var tiffCompressParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
                        tiffEncoderParameters.Param[0] = tiffCompressParameter;
                        im.Save(fs, tiffImageCodecInfo, tiffEncoderParameters);
                    }
                }
                else
                {
                    // Save as Tiff with LZW compression
                    using (System.IO.FileStream fs = new System.IO.FileStream(tempDocumentFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        var tiffImageCodecInfo = ImageCodecInfo.GetImageEncoders().First(i => i.MimeType == "image/tiff");
                        var tiffEncoderParameters = new EncoderParameters(1);
                        var tiffCompressParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
                        tiffEncoderParameters.Param[0] = tiffCompressParameter;
                        im.Save(fs, tiffImageCodecInfo, tiffEncoderParameters);
                    }
                }
            }
            return tempDocumentFileName;
        }

    }
}
