/*
 * Removes pages from a shared page collection and deletes each removed page's image files from
 * disk, reporting progress per page through an optional BackgroundWorker. DeleteSelectedPages
 * collects the indexes of pages flagged IsSelected and passes them to DeletePages, which walks the
 * collection from the end, removes each listed page on the UI thread, then deletes its files.
 * _pageCount and _totalPages carry the progress numbers from the first method to the second.
 */
using cyravik.Client.ScanModule.Helpers;
using cyravik.Client.ScanModule.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace cyravik.Client.ScanModule.Workers
{
    public class DeletePagesWorker
    {
        #region Private Members
        //-------------------------------------------------------------------------
        // Class members
        //-------------------------------------------------------------------------
        private BackgroundWorker _bw = null;
        /// <summary>
        /// Running count of pages removed so far; DeletePages increments it but never resets it, so
        /// it starts from zero only when DeleteSelectedPages runs first.
        /// </summary>
        private int _pageCount = 0;
        /// <summary>
        /// Total sent with each progress report; only DeleteSelectedPages sets it, so a direct
        /// DeletePages call reports the total left by the last selection.
        /// </summary>
        private int _totalPages = 0;
        private ObservableCollection<SinglePage> _pageCollection = null;
        #endregion

        #region Construction/Destruction
        //-------------------------------------------------------------------------
        // Construction / Destruction
        //-------------------------------------------------------------------------
        public DeletePagesWorker(BackgroundWorker bw, ObservableCollection<SinglePage> pageCollection)
        {
            _bw = bw;
            _pageCollection = pageCollection;
        }
        #endregion

        #region Methods
        //-------------------------------------------------------------------------
        //  Methods
        //-------------------------------------------------------------------------
        public void DeleteSelectedPages()
        {
            _pageCount = 0;
            _totalPages = 0;
            List<int> pagesToDelete = new List<int>();
            for (int i = 0; i <_pageCollection.Count; i++)
            {
                if (_pageCollection[i].IsSelected)
                {
                    pagesToDelete.Add(i);
                    _totalPages++;
                }
            }
            DeletePages(pagesToDelete);
        }

        public void DeletePages(List<int> pagesToDelete)
        {
            // Walking from the last index down keeps the remaining indexes valid after each
            // RemoveAt: deleting [1, 3] from five pages removes index 3 first, so index 1 still
            // names the same page, whereas removing 1 first would shift the old page 3 to index 2.
            for (int i = _pageCollection.Count - 1; i >= 0; i--)
            {
                if (pagesToDelete.Contains(i))
                {
                    // The page is captured before removal so its file paths can still be read once
                    // it has left the collection.
                    SinglePage pg = _pageCollection[i];
                    _pageCount++;

                    // Invoke blocks until the UI thread has run the removal, so the lambda reads
                    // the current value of i even though every iteration shares the loop variable.
                    Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Background, new Action(() => _pageCollection.RemoveAt(i)));

                    if (_bw != null)
                    {
                        // PageIndexInThumbnailList is the index the page had just before it was
                        // removed.
                        _bw.ReportProgress(0, new BatchPageEventArgs() { PageCounter = _pageCount, TotalPages = _totalPages, PageIndexInThumbnailList = i });
                    }

                    FileInfo fi = new FileInfo(pg.SourceFile);
                    if (fi.Exists)
                        FileSystemHelper.TryFileDelete(fi);

                    FileInfo large = new FileInfo(pg.ThumbnailFile);
                    if (large.Exists)
                        FileSystemHelper.TryFileDelete(large);

                    FileInfo thumb = new FileInfo(pg.LargeImageFile);
                    if (thumb.Exists)
                        FileSystemHelper.TryFileDelete(thumb);
                }
            }
        }
        #endregion

    }
}
