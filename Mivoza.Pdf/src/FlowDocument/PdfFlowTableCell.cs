#if PORTABLE || NETCORE || NETSTANDARD || WINDOWS_UWP
using System;
#else
using System;
#endif
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a cell in a PDF flow document table.
    /// </summary>
	public abstract class PdfFlowTableCell
	{
        public PdfFlowTableCell()
        {
            _background = null;
            _innerMargins = new PdfFlowContentMargins();
            _hAlign = PdfGraphicAlign.Near;
            _vAlign = PdfGraphicAlign.Near;
            _widthForCellHeight = -1;
            _cellHeight = 0;
            _rowSpan = 1;
            _colSpan = 1;
            _isSeparator = false;
        }

        /// <summary>
        /// The table row.
        /// </summary>
        private PdfFlowTableRow _row;

        /// <summary>
        /// Width for calculating cell height.
        /// </summary>
        protected double _widthForCellHeight;

        /// <summary>
        /// The cell height.
        /// </summary>
        protected double _cellHeight;

        /// <summary>
        /// The background.
        /// </summary>
        private PdfBrush _background;

        /// <summary>
        /// Box content inner margins.
        /// </summary>
        private PdfFlowContentMargins _innerMargins;

        /// <summary>
        /// RowSpan.
        /// </summary>
        private uint _rowSpan;

        /// <summary>
        /// ColSpan.
        /// </summary>
        private uint _colSpan;

        /// <summary>
        /// Horizontal content align.
        /// </summary>
        private PdfGraphicAlign _hAlign;

        /// <summary>
        /// Vertical content align.
        /// </summary>
        private PdfGraphicAlign _vAlign;

        /// <summary>
        /// Has a horizontal align.
        /// </summary>
        private bool _hasHAlign;

        /// <summary>
        /// Has a vertical align.
        /// </summary>
        private bool _hasVAlign;

        /// <summary>
        /// Borders.
        /// </summary>
        private PdfFlowContentBorders _borders;

        /// <summary>
        /// Logical structure element.
        /// </summary>
		protected PdfStructureElement _structureElement;

        /// <summary>
        /// Tag.
        /// </summary>
        private object _tag;

        /// <summary>
        /// Indicates whether the cell has own borders.
        /// </summary>
        private bool _hasOwnBorders;

        /// <summary>
        /// Indicates whether cell is separator.
        /// </summary>
        private bool _isSeparator;

        /// <summary>
        /// Indicates whether the cell is not a separator.
        /// </summary>
        internal virtual bool IsDrawable
        {
            get
            {
                return !_isSeparator;
            }
        }

        /// <summary>
        /// Gets the table row.
        /// </summary>
        public PdfFlowTableRow Row
        {
            get
            {
                return _row;
            }
            internal set
            {
                _row = value;
            }
        }

        /// <summary>
        /// Gets or sets the cell background.
        /// </summary>
        public PdfBrush Background
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
            }
        }

        /// <summary>
        /// Gets or sets the cell content inner margins.
        /// </summary>
        public PdfFlowContentMargins InnerMargins
        {
            get
            {
                return _innerMargins;
            }
            set
            {
                if(value == null)
                {
                    throw new ArgumentNullException("InnerMargins");
                }
                _innerMargins = value;
            }
        }

        /// <summary>
        /// How many rows this cell spans across.
        /// </summary>
        public uint RowSpan
        {
            get
            {
                return _rowSpan;
            }
            set
            {
                if(value < 1)
                {
                    throw new ArgumentOutOfRangeException("RowSpan cannot be less than 1.");
                }
                _rowSpan = value;
            }
        }

        /// <summary>
        /// How many columns this cell spans across.
        /// </summary>
        public uint ColSpan
        {
            get
            {
                return _colSpan;
            }
            set
            {
                if(value < 1)
                {
                    throw new ArgumentOutOfRangeException("ColSpan cannot be less than 1.");
                }
                _colSpan = value;
            }
        }

        /// <summary>
        /// Horizontal content align.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get
            {
                return _hAlign;
            }
            set
            {
                _hAlign = value;
                _hasHAlign = true;
            }
        }

        /// <summary>
        /// Vertical content align.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get
            {
                return _vAlign;
            }
            set
            {
                _vAlign = value;
                _hasVAlign = true;
            }
        }

        /// <summary>
        /// Indicates whether cell has an own horizontal align.
        /// </summary>
        internal bool HasHAlign
        {
            get
            {
                return _hasHAlign;
            }
            set
            {
                _hasHAlign = value;
            }
        }

        /// <summary>
        /// Indicates whether cell has an own vertical align.
        /// </summary>
        internal bool HasVAlign
        {
            get
            {
                return _hasVAlign;
            }
            set
            {
                _hasVAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets cell borders.
        /// </summary>
        public PdfFlowContentBorders Borders
        {
            get
            {
                return _borders;
            }
            set
            {
                _borders = value;
                _hasOwnBorders = true;
            }
        }

        /// <summary>
        /// Gets or sets logical structure element.
        /// </summary>
		public PdfStructureElement StructureElement
		{
			get
			{
				return _structureElement;
			}
			set
			{
				_structureElement = value;
			}
		}

        /// <summary>
        /// The cell tag.
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        /// <summary>
        /// Indicates whether the cell has own borders.
        /// </summary>
        internal bool HasOwnBorders
        {
            get
            {
                return _hasOwnBorders;
            }
            set
            {
                _hasOwnBorders = value;
            }
        }

        /// <summary>
        /// Gets or sets whether cell is separator.
        /// </summary>
        internal bool IsSeparator
        {
            get
            {
                return _isSeparator;
            }
            set
            {
                _isSeparator = value;
            }
        }

        /// <summary>
        /// Clones an object.
        /// </summary>
        /// <returns>Cloned object.</returns>
        internal virtual PdfFlowTableCell Clone()
        {
            return null;
        }

        /// <summary>
        /// Creates cell copy without content children.
        /// </summary>
        /// <returns>The cell copy.</returns>
        internal virtual PdfFlowTableCell CreateEmptyCopy()
        {
            return null;
        }

        /// <summary>
        /// Gets cell height for the specified width.
        /// </summary>
        /// <param name="width">The cell width.</param>
        /// <returns>The cell height for the specified width.</returns>
        internal virtual double GetCellHeight(double width)
        {
            return _cellHeight;
        }

        /// <summary>
        /// Layouts cell content for the specified width and height.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <returns>Cells divided by page brake.</returns>
        internal virtual PdfFlowTableCell[] BreakCell(double width, double height)
        {
            return null;
        }

        /// <summary>
        /// Draws cell content to the PDF graphics context.
        /// </summary>
        /// <param name="g">The PDF graphics context.</param>
        /// <param name="absoluteIndex">Absolute cell index.</param>
        /// <param name="x">Top-left corner x-coordinate.</param>
        /// <param name="y">Top-left corner y-coordinate.</param>
        /// <param name="width">Fitted cell width.</param>
        /// <param name="height">Fitted cell height.</param>
		internal virtual void DrawContent(PdfGraphics g, int absoluteIndex, double x, double y, double width, double height)
        {
        }

        /// <summary>
        /// Draws cell rectangle in graphics context.
        /// </summary>
        /// <param name="g">The PDF graphics context.</param>
        /// <param name="absoluteIndex">Absolute cell index.</param>
        /// <param name="x">Top-left corner x-coordinate.</param>
        /// <param name="y">Top-left corner y-coordinate.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
		internal void DrawRectangle(PdfGraphics g, int absoluteIndex, double x, double y, double width, double height)
        {
            PdfBrush b = GetBackground(absoluteIndex);

            if (b != null)
            {
                if (_structureElement != null)
                {
                    g.BeginArtifactMarkedContent();
                }
                g.DrawRectangle(b, x, y, width, height);
                if (_structureElement != null)
                {
                    g.EndMarkedContent();
                }
            }
        }

        /// <summary>
        /// Draws border lines in graphics context.
        /// </summary>
        /// <param name="g">The PDF graphics context.</param>
        /// <param name="x">Top-left corner x-coordinate.</param>
        /// <param name="y">Top-left corner y-coordinate.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        internal void DrawBorders(PdfGraphics g, double x, double y, double width, double height)
        {
            PdfPen leftPen = GetLeftBorder();

            PdfPen topPen = GetTopBorder();

            PdfPen rightPen = GetRightBorder();

            PdfPen bottomPen = GetBottomBorder();

            DrawBorders(g, topPen, rightPen, bottomPen, leftPen, x, y, width, height);
        }

        /// <summary>
        /// Draws border lines in graphics context using specified pens.
        /// </summary>
        /// <param name="g">The PDF graphics context.</param>
        /// <param name="topPen">Top pen.</param>
        /// <param name="rightPen">Right pen.</param>
        /// <param name="bottomPen">Bottom pen.</param>
        /// <param name="leftPen">Left pen.</param>
        /// <param name="x">Top-left corner x-coordinate.</param>
        /// <param name="y">Top-left corner y-coordinate.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        internal void DrawBorders(PdfGraphics g, PdfPen topPen, PdfPen rightPen, PdfPen bottomPen, PdfPen leftPen, 
                                  double x, double y, double width, double height)
        {
            if(topPen != null && topPen == rightPen && rightPen == bottomPen && bottomPen == leftPen)
            {
                if (_structureElement != null)
                {
                    g.BeginArtifactMarkedContent();
                }
                g.DrawRectangle(topPen, x, y, width, height);
                if (_structureElement != null)
                {
                    g.EndMarkedContent();
                }
            }
            else
            {
                bool hasPens = topPen != null || bottomPen != null || rightPen != null || leftPen != null;

                if (_structureElement != null && hasPens)
                {
                    g.BeginArtifactMarkedContent();
                }

                double topPenWidth = 0;
                if (topPen != null)
                {
                    g.DrawLine(topPen, x, y, x + width, y);
                    topPenWidth = topPen.Width / 2.0;
                }

                double bottomPenWidth = 0;
                if (bottomPen != null)
                {
                    g.DrawLine(bottomPen, x + width, y + height, x, y + height);
                    bottomPenWidth = bottomPen.Width / 2.0;
                }

                if(rightPen != null)
                {
                    double topPenAdditionalWidth = topPenWidth;
                    double bottomPenAdditionalWidth = bottomPenWidth;
                    if (rightPen.LineCap != PdfLineCap.Flat)
                    {
                        topPenAdditionalWidth = 0;
                        bottomPenAdditionalWidth = 0;
                    }

                    g.DrawLine(rightPen, x + width, y - topPenAdditionalWidth, x + width, y + height + bottomPenAdditionalWidth);
                }

                if(leftPen != null)
                {
                    double topPenAdditionalWidth = topPenWidth;
                    double bottomPenAdditionalWidth = bottomPenWidth;
                    if (leftPen.LineCap != PdfLineCap.Flat)
                    {
                        topPenAdditionalWidth = 0;
                        bottomPenAdditionalWidth = 0;
                    }

                    g.DrawLine(leftPen, x, y + height + bottomPenAdditionalWidth, x, y - topPenAdditionalWidth);
                }

                if (_structureElement != null && hasPens)
                {
                    g.EndMarkedContent();
                }
            }
        }

        /// <summary>
        /// Gets cell index.
        /// </summary>
        internal int GetIndex()
        {
            return _row.Table.GetColumnIndex(this);
        }

        /// <summary>
        /// Gets left border pen.
        /// </summary>
        /// <returns>Left border pen.</returns>
        internal PdfPen GetLeftBorder()
        {
            if (_borders != null && _borders.Left != null)
            {
                return _borders.Left;
            }
            else if ((_borders == null && !_hasOwnBorders) || (_borders != null && _borders.Left == null && !_borders.LeftSet))
            {
                if (_row != null && _row.Table != null)
                {
                    return _row.Table.Border;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets top border pen.
        /// </summary>
        /// <returns>Top border pen.</returns>
        internal PdfPen GetTopBorder()
        {
            if(_borders != null && _borders.Top != null)
            {
                return _borders.Top;
            }
            else if ((_borders == null && !_hasOwnBorders) || (_borders != null && _borders.Top == null && !_borders.TopSet))
            {
                if (_row != null && _row.Table != null)
                {
                    return _row.Table.Border;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets right border pen.
        /// </summary>
        /// <returns>Right border pen.</returns>
        internal PdfPen GetRightBorder()
        {
            if (_borders != null && _borders.Right != null)
            {
                return _borders.Right;
            }
            else if ((_borders == null && !_hasOwnBorders) || (_borders != null && _borders.Right == null && !_borders.RightSet))
            {
                if (_row != null && _row.Table != null)
                {
                    return _row.Table.Border;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets bottom border pen.
        /// </summary>
        /// <returns>Bottom border pen.</returns>
        internal PdfPen GetBottomBorder()
        {
            if (_borders != null && _borders.Bottom != null)
            {
                return _borders.Bottom;
            }
            else if ((_borders == null && !_hasOwnBorders) || (_borders != null && _borders.Bottom == null && !_borders.BottomSet))
            {
                if (_row != null && _row.Table != null)
                {
                    return _row.Table.Border;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets background.
        /// </summary>
        /// <param name="absoluteIndex">Absolute cell index.</param>
        /// <returns>Background.</returns>
        internal PdfBrush GetBackground(int absoluteIndex)
        {
            PdfBrush background = _background;

            if(background == null)
            {
                if(_row != null)
                {
                    background = _row.Background;
                    
                    if (background == null)
                    {
                        background = _row.Table.Columns[absoluteIndex].Background;
                    }
                }
            }

            return background;
        }

        /// <summary>
        /// Gets horizontal cell align.
        /// </summary>
        /// <param name="columnIndex">Column index.</param>
        /// <returns>Horizontal cell align.</returns>
        internal PdfGraphicAlign GetHAlign(int columnIndex)
        {
            PdfGraphicAlign hAlign = PdfGraphicAlign.Near;

            if (_hasHAlign)
            {
                hAlign = _hAlign;
            }
            else if (_row != null && _row.Table != null)
            {
                hAlign = _row.Table.Columns[columnIndex].HorizontalAlign;
            }

            return hAlign;
        }

        /// <summary>
        /// Gets vertical cell align.
        /// </summary>
        /// <param name="columnIndex">Column index.</param>
        /// <returns>Vertical cell align.</returns>
        internal PdfGraphicAlign GetVAlign(int columnIndex)
        {
            PdfGraphicAlign vAlign = PdfGraphicAlign.Near;

            if (_hasVAlign)
            {
                vAlign = _vAlign;
            }
            else if (_row != null)
            {
                if (_row.Table != null)
                {
                    vAlign = _row.Table.Columns[columnIndex].VerticalAlign;
                }
            }

            return vAlign;
        }

        /// <summary>
        /// Sets logical structure element.
        /// </summary>
        /// <param name="tableStructureElement">Table structure element.</param>
        /// <param name="rowStructureElement">Row structure element.</param>
        internal virtual void SetStructureElement(PdfStructureElement tableStructureElement, PdfStructureElement rowStructureElement)
		{
			if(_structureElement == null)
			{
				_structureElement = rowStructureElement;
			}
			tableStructureElement.AppendChild(_structureElement);
		}
	}
}
