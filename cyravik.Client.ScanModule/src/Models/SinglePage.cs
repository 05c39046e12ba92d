using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;

namespace cyravik.Client.ScanModule.Models
{
    public enum PageTypes
    {
        Pdf,
        Tif,
        Png
    }

    public enum ImageType
    {
        PNG,
        TIFF
    }

    /// <summary>
    /// One page in the thumbnail list: its single-page source file (PDF, TIFF or PNG), the large preview image and
    /// the thumbnail, its selection, the document marks set by the barcode check and the values read from it.
    /// </summary>
    public class SinglePage : PropertyChangedBase
    {
        private bool _isSelected;
        private bool _hasErrors;
        private bool _isDocumentPage;
        private bool _isFirstDocumentPage;
        private bool _isLastDocumentPage;
        private bool _isBlankDocumentPage;
        private bool _isAlternatingDocument;
        private bool _pageIsValidated;
        private int _pageNumber;
        private string _thumbnailFile;
        private string _largeImageFile;

        public PageTypes PageType { get; set; }

        public string SourceFile { get; set; }

        public string LargeImageFile
        {
            get { return _largeImageFile; }
            set { Set(ref _largeImageFile, value); }
        }

        public string ThumbnailFile
        {
            get { return _thumbnailFile; }
            set { Set(ref _thumbnailFile, value); }
        }

        public int PageNumber
        {
            get { return _pageNumber; }
            set { Set(ref _pageNumber, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public bool HasErrors
        {
            get { return _hasErrors; }
            set { Set(ref _hasErrors, value); }
        }

        public bool IsDocumentPage
        {
            get { return _isDocumentPage; }
            set { Set(ref _isDocumentPage, value); }
        }

        public bool IsFirstDocumentPage
        {
            get { return _isFirstDocumentPage; }
            set { Set(ref _isFirstDocumentPage, value); }
        }

        public bool IsLastDocumentPage
        {
            get { return _isLastDocumentPage; }
            set { Set(ref _isLastDocumentPage, value); }
        }

        public bool IsBlankDocumentPage
        {
            get { return _isBlankDocumentPage; }
            set { Set(ref _isBlankDocumentPage, value); }
        }

        /// <summary>Set on every other document, so neighbouring documents can be told apart in the list.</summary>
        public bool IsAlternatingDocument
        {
            get { return _isAlternatingDocument; }
            set { Set(ref _isAlternatingDocument, value); }
        }

        public bool PageIsValidated
        {
            get { return _pageIsValidated; }
            set { Set(ref _pageIsValidated, value); }
        }

        /// <summary>Barcode values read from the page and the values the server lookup adds (PAT, DOK).</summary>
        public BindableCollection<PageValue> PageValues { get; } = new BindableCollection<PageValue>();

        public bool HasValues
        {
            get { return PageValues.Count > 0; }
        }

        /// <summary>Adds each barcode as a value named like its field; a value of the same name is replaced.</summary>
        public void AddValues(Dictionary<string, string> values)
        {
            foreach (var pair in values)
            {
                var existing = PageValues.FirstOrDefault(v => v.Name == pair.Key);
                if (existing != null)
                    existing.Value = pair.Value;
                else
                    PageValues.Add(new PageValue { Name = pair.Key, Value = pair.Value });
            }
            NotifyOfPropertyChange(() => HasValues);
        }

        /// <summary>Equal when both pages hold the same names with the same values (ordinal), in any order.</summary>
        public bool ValuesAreEqualTo(SinglePage other)
        {
            if (other == null || other.PageValues.Count != PageValues.Count)
                return false;
            return PageValues.All(v => other.PageValues.Any(o => o.Name == v.Name && o.Value == v.Value));
        }
    }

    public class PageValue : PropertyChangedBase
    {
        private string _name;
        private string _value;

        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }

        public string Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }
    }

    /// <summary>Progress of a batch worker; a negative index means the report refers to no list position.</summary>
    public class BatchPageEventArgs
    {
        public int PageCounter { get; set; }
        public int TotalPages { get; set; }
        public int PageIndexInThumbnailList { get; set; } = -1;
    }

    /// <summary>What the page check found among the selected pages.</summary>
    public class PageCheckResult
    {
        public int PagesWithBarcodeCount { get; set; }
        public int ErrorPagesCount { get; set; }
        public int BlankPagesCount { get; set; }
        public List<(int, int)> BarcodesNotInARow { get; set; }

        /// <summary>Nothing to fix: no page without barcode, no blank page, no barcode out of its row.</summary>
        public bool PageCheckResultIsClean
        {
            get { return ErrorPagesCount == 0 && BlankPagesCount == 0 && (BarcodesNotInARow == null || BarcodesNotInARow.Count == 0); }
        }
    }
}
