using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using cyravik.Client.ScanModule.Models;

namespace cyravik.Client.ScanModule.Workers
{
    /// <summary>
    /// Counts facts about the selected pages and finds barcodes that reappear after a different
    /// one. It can also regroup selected pages so that equal values sit together.
    /// </summary>
    public class PageCheckWorker
    {
        private BackgroundWorker _bw = null;
        private int _pageCount = 0;
        private int _totalPages = 0;

        private ObservableCollection<SinglePage> _pageCollection = null;

        public PageCheckWorker(BackgroundWorker bw, ObservableCollection<SinglePage> pageCollection)
        {
            _bw = bw;
            _pageCollection = pageCollection;
        }

        /// <summary>
        /// Unselected pages are left out of every count.
        /// </summary>
        public PageCheckResult RunPageCheck()
        {
            var result = new PageCheckResult();

            for (int i = 0; i < this._pageCollection.Count; i++)
            {
                SinglePage sp = this._pageCollection[i];

                // skip pages, that will not be processed
                if (!sp.IsSelected)
                    continue;
                
                // Count pages with value (Barcode, Lobster variable) and
                // count pages with errors
                if (sp.HasValues) result.PagesWithBarcodeCount++;
                if (sp.HasErrors) result.ErrorPagesCount++;

                // count blank pages
                if (sp.IsBlankDocumentPage) result.BlankPagesCount++;
            }

            // Check if there are not-in-a-row barcodes
            // Report result with a list of ranges of barcodes not in a row
            result.BarcodesNotInARow = GetBarcodesNotInARow();

            return result;
        }

        /// <summary>
        /// Pages are taken from the front of the collection one at a time, so the collection is
        /// empty until it is refilled at the end. Bound views see every remove and add.
        /// </summary>
        public void SortSelectedPages()
        {
            // only sorts selected pages!
            
            // get list of ranges of barcodes not in a row
            var indexesOfNotInARowBarcodes = GetBarcodesNotInARow();

            // collect the pages in sorted order
            var sortedPages = new List<SinglePage>();
            
            while (_pageCollection.Count > 0)
            {
                var sp = _pageCollection[0];
                _pageCollection.Remove(sp);
                // Unselected pages and pages without values are appended in their current order. A
                // later page with values can still be inserted in front of them.
                if (sp.IsSelected && sp.HasValues)
                {
                    // If page values, e.g. barcode equals previous barcodes,
                    // add it at the end.
                    // If page value is different from previous ones,
                    // start from begin of sorted list and check for
                    // equal barcode as last barcode before, insert page
                    // at this position.
                    int lastIndexOfEqualPage = sortedPages.FindLastIndex(p => p.ValuesAreEqualTo(sp));
                    // Example: values A, B, A become A, A, B, because the second A is inserted
                    // right after the first one.
                    if (lastIndexOfEqualPage == -1)
                    {
                        // no equal barcode exists
                        sortedPages.Add(sp);
                    }
                    else
                    {
                        // insert after last page matching the barcodes in the list
                        // don't care about not in a row barcodes
                        sortedPages.Insert(lastIndexOfEqualPage + 1, sp);

                        // change flags for QuickInfoView annotations:
                        // move flag "last page" to inserted page
                        sortedPages[lastIndexOfEqualPage].IsLastDocumentPage = false;
                        // The inserted page becomes the last page of that document and can no
                        // longer be its first.
                        sp.IsLastDocumentPage = true;
                        sp.IsFirstDocumentPage = false;
                    }
                   
                }
                else
                {
                    // page values are empty
                    // add page at the end
                    sortedPages.Add(sp);
                }
            }

            sortedPages.ForEach(p => _pageCollection.Add(p));
        }

        /// <summary>
        /// Returns (i, j) pairs. i is a selected page with values, and j is an earlier page with
        /// equal values that has a page with different values between them. Earlier pages are
        /// compared whether selected or not. Example: values A, B, A at indexes 0, 1, 2 give (2,
        /// 0).
        /// </summary>
        private List<(int, int)> GetBarcodesNotInARow()
        {
            var result = new List<(int, int)>();
            SinglePage spTemp = null;
            for (int i = 0; i < this._pageCollection.Count; i++)
            {
                SinglePage sp = this._pageCollection[i];
                if (!sp.IsSelected)
                    continue;

                if (sp.PageValues != null && sp.PageValues.Count > 0)
                {
                    if (sp.IsFirstDocumentPage)
                        spTemp = sp;

                    var found = false;

                    // At least two earlier pages are needed for a different value to lie in
                    // between.
                    if (i > 1)
                    {
                        for (int j = i - 1; j >= 0; j--)
                        {
                            SinglePage spPrevious = this._pageCollection[j];
                            if (spPrevious.HasValues)
                            {
                                if (!sp.ValuesAreEqualTo(spPrevious))
                                {
                                    found = true;
                                    continue;
                                }

                                if (found)
                                {
                                    result.Add((i, j));
                                    break;
                                }
                            }

                        }
                    }
                }
            }

            return result;
        }

    }
}
