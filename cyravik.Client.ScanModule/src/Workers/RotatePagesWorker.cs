/*
 * Rotates every selected page by 90 degrees in the chosen direction, passing PDF pages to
 * PdfHelper and TIF or PNG pages to ImageHelper. It reports progress through the BackgroundWorker
 * after each selected page.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using cyravik.Client.ScanModule.Helpers;
using cyravik.Client.ScanModule.Models;

namespace cyravik.Client.ScanModule.Workers
{
    public class RotatePagesWorker
    {
        private BackgroundWorker _bw = null;
        private int _pageCount = 0;
        private int _totalPages = 0;

        private ObservableCollection<SinglePage> _pageCollection = null;

        public RotatePagesWorker(BackgroundWorker bw, ObservableCollection<SinglePage> pageCollection)
        {
            _bw = bw;
            _pageCollection = pageCollection;
        }

        /// <summary>
        /// The chosen value is passed unchanged to both helpers.
        /// </summary>
        public enum RotationStyle
        {
            Rotate90DegreesRight,
            Rotate90DegreesLeft
        }

        public void RotatePages(RotationStyle selectedRotationStyle)
        {
            _pageCount = 0;
            _totalPages = 0;

            // Selected pages are counted first so that each progress report can give a position
            // out of that total, e.g. 3 of 7.
            for (int i = 0; i < _pageCollection.Count; i++)
            {
                if (_pageCollection[i].IsSelected)
                    _totalPages++;
            }

            for (int i = 0; i < _pageCollection.Count; i++)
            {
                SinglePage sp = _pageCollection[i];

                if (sp.IsSelected)
                {
                    // Page types other than the three listed are not rotated but are still counted
                    // in the progress below.
                    switch (sp.PageType)
                    {
                        case PageTypes.Pdf:
                            var ph = new PdfHelper(sp);
                            ph.RotatePdf(selectedRotationStyle);
                            break;
                        case PageTypes.Tif:
                        case PageTypes.Png:
                            var ih = new ImageHelper(sp);
                            ih.RotateImage(selectedRotationStyle);
                            break;
                    }

                    // Progress is reported only for selected pages, so the final PageCounter
                    // equals _totalPages, while PageIndexInThumbnailList is the page's position in
                    // the whole collection.
                    _pageCount++;
                    _bw.ReportProgress(
                        0,
                        new BatchPageEventArgs
                        {
                            PageCounter = _pageCount,
                            TotalPages = _totalPages,
                            PageIndexInThumbnailList = i
                        }
                    );

                }
            }
        }
    }
}
