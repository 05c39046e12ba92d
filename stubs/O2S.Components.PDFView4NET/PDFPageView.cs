// Stand-in for O2S PDFView4NET's page view control (PDFPageView), which no registry serves: shows the
// pages of a PDFDocument one below the other (continuous), with zoom, zoom modes, page navigation,
// pan / zoom / text-selection work modes, search-result highlighting and a page-number event.
// Pages are drawn by PDFPageRenderer from the text that PdfPig reads.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using O2S.Components.PDFView4NET.Text;

namespace O2S.Components.PDFView4NET
{
    public class PDFPageView : UserControl
    {
        private const int Margin = 10;
        private PDFDocument _document;
        private double _zoom = 100.0;
        private PDFZoomMode _zoomMode = PDFZoomMode.Custom;
        private int _pageNumber;
        private PDFSearchTextResult _highlighted;
        private Point _dragStart;
        private Point _dragScrollOrigin;
        private Rectangle _selectionRect = Rectangle.Empty;
        private bool _dragging;

        public PDFPageView()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            this.BackColor = Color.Gray;
            this.VerticalPageSpacing = 10;
            this.WorkMode = UserInteractiveWorkMode.Pan;
        }

        /// <summary>
        /// These display and annotation settings are only stored in this stub and nothing here
        /// reads them, unlike PDFView4NET, whose control applies them when it renders pages and
        /// draws annotations.
        /// </summary>
        public int DefaultEllipseAnnotationBorderWidth { get; set; }
        public int DefaultInkAnnotationWidth { get; set; }
        public int DefaultRectangleAnnotationBorderWidth { get; set; }
        public bool DownscaleLargeImages { get; set; }
        public bool EnableRepeatedKeys { get; set; }
        public PDFPageDisplayLayout PageDisplayLayout { get; set; }
        public Color RenderingProgressColor { get; set; }
        public Color RequiredFormFieldHighlightColor { get; set; }
        public PDFFontSubstitutionCollection SubstituteFonts { get; set; }
        public int VerticalPageSpacing { get; set; }
        public UserInteractiveWorkMode WorkMode { get; set; }

        public event EventHandler<EventArgs> PageNumberChanged;
        public event EventHandler<AfterTextSelectEventArgs> AfterTextSelect;

        public PDFDocument Document
        {
            get { return _document; }
            set
            {
                if (_document != null) _document.DocumentChanged -= Document_DocumentChanged;
                _document = value;
                if (_document != null) _document.DocumentChanged += Document_DocumentChanged;
                UpdateLayout();
            }
        }

        /// <summary>Zoom in percent (100 = actual size). Setting it leaves the zoom modes.</summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                if (value <= 0) return;
                _zoomMode = PDFZoomMode.Custom;
                SetZoom(value);
            }
        }

        public PDFZoomMode ZoomMode
        {
            get { return _zoomMode; }
            set
            {
                _zoomMode = value;
                ApplyZoomMode();
            }
        }

        /// <summary>Zero-based number of the page shown at the top of the view.</summary>
        public int PageNumber
        {
            get { return _pageNumber; }
            set
            {
                if (_document == null || _document.PageCount == 0)
                {
                    _pageNumber = value;
                    return;
                }
                int page = Math.Max(0, Math.Min(value, _document.PageCount - 1));
                ApplyZoomMode();
                this.ScrollPosition = new Point(this.ScrollPosition.X, PageTop(page) - Margin);
                SetPageNumber(page);
            }
        }

        /// <summary>The scroll offset as positive numbers.</summary>
        public Point ScrollPosition
        {
            get { return new Point(-this.AutoScrollPosition.X, -this.AutoScrollPosition.Y); }
            set { this.AutoScrollPosition = value; Invalidate(); }
        }

        public void GoToFirstPage() { this.PageNumber = 0; }
        public void GoToPrevPage() { this.PageNumber = _pageNumber - 1; }
        public void GoToNextPage() { this.PageNumber = _pageNumber + 1; }
        public void GoToLastPage() { if (_document != null) this.PageNumber = _document.PageCount - 1; }

        /// <summary>Searches the current page; the result list holds that page's results at [0].</summary>
        public PDFPageSearchTextResultCollection SearchText(string text)
        {
            PDFPageSearchTextResultCollection results = new PDFPageSearchTextResultCollection();
            if (_document != null && _pageNumber < _document.PageCount)
            {
                PDFPage page = _document.Pages[_pageNumber];
                results.Add(new PDFPageSearchTextResult(page, page.SearchText(text)));
            }
            return results;
        }

        public void EnsureSearchResultVisible(PDFSearchTextResult result)
        {
            if (result == null || result.Bounds.Count == 0) return;
            RectangleF b = result.Bounds[0];
            int y = PageTop(result.Page.Index) + (int)(b.Y * Scale);
            Point pos = this.ScrollPosition;
            if (y < pos.Y || y > pos.Y + this.ClientSize.Height - 20)
                this.ScrollPosition = new Point(pos.X, Math.Max(0, y - this.ClientSize.Height / 3));
        }

        public void HighlightSearchResult(PDFSearchTextResult result)
        {
            _highlighted = result;
            Invalidate();
        }

        private double Scale
        {
            get { return _zoom / 100.0 * 96.0 / 72.0; }
        }

        private void Document_DocumentChanged(object sender, EventArgs e)
        {
            _highlighted = null;
            if (_document.PageCount == 0) _pageNumber = 0;
            UpdateLayout();
        }

        private void SetZoom(double zoom)
        {
            _zoom = zoom;
            UpdateLayout();
        }

        private void SetPageNumber(int page)
        {
            if (page == _pageNumber) return;
            _pageNumber = page;
            if (PageNumberChanged != null) PageNumberChanged(this, EventArgs.Empty);
        }

        private void ApplyZoomMode()
        {
            if (_document == null || _document.PageCount == 0 || _zoomMode == PDFZoomMode.Custom) return;
            SizeF size = PageSizeInPoints(_document.Pages[Math.Min(_pageNumber, _document.PageCount - 1)]);
            double width = Math.Max(1, this.ClientSize.Width - 2 * Margin - SystemInformation.VerticalScrollBarWidth);
            double height = Math.Max(1, this.ClientSize.Height - 2 * Margin);
            double byWidth = width / (size.Width * 96.0 / 72.0) * 100.0;
            double byHeight = height / (size.Height * 96.0 / 72.0) * 100.0;
            switch (_zoomMode)
            {
                case PDFZoomMode.ByWidth: _zoom = byWidth; break;
                case PDFZoomMode.ByHeight: _zoom = byHeight; break;
                case PDFZoomMode.FitPage: _zoom = Math.Min(byWidth, byHeight); break;
            }
            UpdateLayout();
        }

        private static SizeF PageSizeInPoints(PDFPage page)
        {
            bool turned = page.Rotation == PDFPageRotation.Rotate90 || page.Rotation == PDFPageRotation.Rotate270;
            return turned ? new SizeF((float)page.Height, (float)page.Width) : new SizeF((float)page.Width, (float)page.Height);
        }

        private int PageTop(int index)
        {
            int y = Margin;
            for (int i = 0; i < index && i < _document.PageCount; i++)
                y += (int)(PageSizeInPoints(_document.Pages[i]).Height * Scale) + VerticalPageSpacing;
            return y;
        }

        private Rectangle PageRect(int index)
        {
            SizeF size = PageSizeInPoints(_document.Pages[index]);
            return new Rectangle(Margin, PageTop(index), (int)(size.Width * Scale), (int)(size.Height * Scale));
        }

        private void UpdateLayout()
        {
            if (_document == null || _document.PageCount == 0)
            {
                this.AutoScrollMinSize = Size.Empty;
            }
            else
            {
                int width = 0;
                foreach (PDFPage page in _document.Pages)
                    width = Math.Max(width, (int)(PageSizeInPoints(page).Width * Scale));
                int height = PageTop(_document.PageCount) - VerticalPageSpacing + Margin;
                this.AutoScrollMinSize = new Size(width + 2 * Margin, height);
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ApplyZoomMode();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            UpdatePageFromScroll();
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            UpdatePageFromScroll();
            Invalidate();
        }

        private void UpdatePageFromScroll()
        {
            if (_document == null || _document.PageCount == 0) return;
            int y = this.ScrollPosition.Y + this.ClientSize.Height / 3;
            int page = 0;
            for (int i = 0; i < _document.PageCount; i++)
                if (PageTop(i) <= y) page = i;
            SetPageNumber(page);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_document == null) return;
            Graphics g = e.Graphics;
            Point offset = this.AutoScrollPosition;
            for (int i = 0; i < _document.PageCount; i++)
            {
                Rectangle r = PageRect(i);
                r.Offset(offset);
                if (r.Bottom < 0 || r.Top > this.ClientSize.Height) continue;
                PDFPageRenderer.Draw(g, _document.Pages[i], r);
                if (_highlighted != null && _highlighted.Page == _document.Pages[i])
                {
                    using (Brush b = new SolidBrush(Color.FromArgb(96, Color.Yellow)))
                    {
                        foreach (RectangleF box in _highlighted.Bounds)
                            g.FillRectangle(b, PDFPageRenderer.ToDevice(_document.Pages[i], box, r));
                    }
                }
            }
            if (_selectionRect != Rectangle.Empty)
            {
                using (Pen p = new Pen(Color.Blue) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                    g.DrawRectangle(p, _selectionRect);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_document == null) return;
            if (WorkMode == UserInteractiveWorkMode.RectZoom)
            {
                if (e.Button == MouseButtons.Left) this.Zoom = _zoom * 1.6;
                else if (e.Button == MouseButtons.Right) this.Zoom = _zoom / 1.6;
                return;
            }
            if (e.Button != MouseButtons.Left) return;
            _dragging = true;
            _dragStart = e.Location;
            _dragScrollOrigin = this.ScrollPosition;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_dragging) return;
            if (WorkMode == UserInteractiveWorkMode.Pan)
            {
                this.ScrollPosition = new Point(_dragScrollOrigin.X - (e.X - _dragStart.X), _dragScrollOrigin.Y - (e.Y - _dragStart.Y));
                UpdatePageFromScroll();
            }
            else if (WorkMode == UserInteractiveWorkMode.Highlight)
            {
                _selectionRect = Rectangle.FromLTRB(Math.Min(_dragStart.X, e.X), Math.Min(_dragStart.Y, e.Y), Math.Max(_dragStart.X, e.X), Math.Max(_dragStart.Y, e.Y));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_dragging) return;
            _dragging = false;
            if (WorkMode == UserInteractiveWorkMode.Highlight && _selectionRect != Rectangle.Empty)
            {
                string text = SelectedText(_selectionRect);
                _selectionRect = Rectangle.Empty;
                Invalidate();
                if (AfterTextSelect != null) AfterTextSelect(this, new AfterTextSelectEventArgs(new PDFTextSelection(text)));
            }
        }

        /// <summary>The text of all characters whose box lies in the rectangle (client coordinates).</summary>
        private string SelectedText(Rectangle selection)
        {
            StringBuilder sb = new StringBuilder();
            Point offset = this.AutoScrollPosition;
            for (int i = 0; i < _document.PageCount; i++)
            {
                Rectangle r = PageRect(i);
                r.Offset(offset);
                if (!r.IntersectsWith(selection)) continue;
                PDFPage page = _document.Pages[i];
                foreach (PDFTextChar c in page.Chars)
                {
                    RectangleF box = PDFPageRenderer.ToDevice(page, new RectangleF(c.X, c.Y - c.Height, c.Width, c.Height), r);
                    if (selection.IntersectsWith(Rectangle.Round(box))) sb.Append(c.Value);
                }
            }
            return sb.ToString();
        }
    }
}
