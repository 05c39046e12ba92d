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
	/// Represents a custom cell in a PDF flow document table.
	/// Custom cell can contains any flow document content.
	/// </summary>
	public class PdfFlowTableCompositeCell : PdfFlowTableCell
	{
        /// <summary>
        /// Creates an instance of PdfFlowTableCompositeCell class.
        /// </summary>
		public PdfFlowTableCompositeCell()
		{
            _content = new PdfFlowContentCollection();
        }

        /// <summary>
        /// Creates an instance of PdfFlowTableCompositeCell class as a copy of specified cell.
        /// </summary>
        /// <param name="source">The source composite cell.</param>
        public PdfFlowTableCompositeCell(PdfFlowTableCompositeCell source) : this()
        {
            Background = source.Background;
            InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
            if (source.Borders != null)
			{
                Borders = new PdfFlowContentBorders(source.Borders);
                HasOwnBorders = source.HasOwnBorders;
			}
            HorizontalAlign = source.HorizontalAlign;
            HasHAlign = false;
            VerticalAlign = source.VerticalAlign;
            HasVAlign = false;
            ColSpan = source.ColSpan;
            RowSpan = source.RowSpan;

            for (int i = 0; i < source._content.Count; i++)
            {
                _content.Add(source._content[i]);
            }
        }

        /// <summary>
        /// Contents.
        /// </summary>
        private PdfFlowContentCollection _content;

        /// <summary>
        /// Gets cell content.
        /// </summary>
        public PdfFlowContentCollection Content
        {
            get
            {
                return _content;
            }
        }

        /// <summary>
        /// Clones an object.
        /// </summary>
        /// <returns>Cloned object.</returns>
        internal override PdfFlowTableCell Clone()
        {
            return new PdfFlowTableCompositeCell(this);
        }

        /// <summary>
        /// Creates cell copy without content children.
        /// </summary>
        /// <returns>The cell copy.</returns>
        internal override PdfFlowTableCell CreateEmptyCopy()
        {
            PdfFlowTableCompositeCell contentCell = Clone() as PdfFlowTableCompositeCell;
            contentCell._content.Clear();
            return contentCell;
        }

        /// <summary>
        /// Gets cell height for the specified width.
        /// </summary>
        /// <param name="width">The cell width.</param>
        /// <returns>The cell height for the specified width.</returns>
        internal override double GetCellHeight(double width)
        {
            if (_widthForCellHeight != width)
            {
                _widthForCellHeight = width;
                _cellHeight = 0;

                PdfPen leftPen = this.GetLeftBorder();

                double leftPenWidth = leftPen != null ? leftPen.Width / 2.0 : 0;

                PdfPen topPen = this.GetTopBorder();

                double topPenWidth = topPen != null ? topPen.Width / 2.0 : 0;

                PdfPen rightPen = this.GetRightBorder();

                double rightPenWidth = rightPen != null ? rightPen.Width / 2.0 : 0;

                PdfPen bottomPen = this.GetBottomBorder();

                double bottomPenWidth = bottomPen != null ? bottomPen.Width / 2.0 : 0;

                _cellHeight = InnerMargins.Top + InnerMargins.Bottom + topPenWidth + bottomPenWidth;

                double contentWidth = width - InnerMargins.Left - InnerMargins.Right - leftPenWidth - rightPenWidth;

                for (int i = 0; i < _content.Count; i++)
                {
                    _content[i].ResetLayout();

                    _cellHeight += _content[i].GetContentHeight(contentWidth);
                }
            }
            return _cellHeight;
        }

        /// <summary>
        /// Layouts cell content for the specified width and height.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <returns>Cells divided by page brake.</returns>
        internal override PdfFlowTableCell[] BreakCell(double width, double height)
        {
            PdfFlowTableCompositeCell cell0 = null;
            PdfFlowTableCompositeCell cell1 = this;

            PdfPen leftPen = GetLeftBorder();

            double leftPenWidth = leftPen != null ? leftPen.Width / 2.0 : 0;

            PdfPen topPen = GetTopBorder();

            double topPenWidth = topPen != null ? topPen.Width / 2.0 : 0;

            PdfPen rightPen = GetRightBorder();

            double rightPenWidth = rightPen != null ? rightPen.Width / 2.0 : 0;

            PdfPen bottomPen = GetBottomBorder();

            double bottomPenWidth = bottomPen != null ? bottomPen.Width / 2.0 : 0;

            double contentWidth = width - InnerMargins.Left - InnerMargins.Right - leftPenWidth - rightPenWidth;
            double contentHeight = height - InnerMargins.Top - topPenWidth - bottomPenWidth;

            double currentHeight = 0;
            double contentItemHeight=0;
            int breakIndex =0;
            for (breakIndex = 0; breakIndex < _content.Count; breakIndex++)
            {
                contentItemHeight = _content[breakIndex].GetContentHeight(contentWidth);
                if(currentHeight + contentItemHeight > contentHeight)
                {
                    break;
                }
                currentHeight += contentItemHeight;
            }

            if (contentHeight < 0)
            {
                cell0 = (PdfFlowTableCompositeCell)CreateEmptyCopy();
                cell0.IsSeparator = true;
                cell1 = this;
            }
            else if (breakIndex < _content.Count)
            {
                PdfFlowContent[] itemParts = _content[breakIndex].Split(contentWidth, contentHeight - currentHeight);
                if (itemParts[0] == null && breakIndex == 0)
                {
                    cell0 = (PdfFlowTableCompositeCell)CreateEmptyCopy();
                    cell0.IsSeparator = true;
                    cell1 = this;
                }
                else
                {
                    cell0 = (PdfFlowTableCompositeCell)CreateEmptyCopy();
                    cell0.InnerMargins.Bottom = 0;

                    cell1 = (PdfFlowTableCompositeCell)CreateEmptyCopy();
                    cell1.InnerMargins.Top = 0;

                    for (int i = 0; i < breakIndex; i++)
                    {
                        cell0._content.Add(_content[i]);
                    }

                    if (itemParts[0] != null)
                    {
                        cell0._content.Add(itemParts[0]);
                    }

                    if (itemParts[1] != null)
                    {
                        cell1._content.Add(itemParts[1]);
                    }

                    for (int i = breakIndex + 1; i < _content.Count; i++)
                    {
                        cell1._content.Add(_content[i]);
                    }
                }
            }
            else
            {
                cell0 = (PdfFlowTableCompositeCell)Clone();
                cell0.InnerMargins.Bottom = 0;

                cell1 = (PdfFlowTableCompositeCell)CreateEmptyCopy();
            }

            if (cell0 != null)
            {
                cell0.StructureElement = this.StructureElement;
            }
            if (cell1 !=null)
            {
                cell1.StructureElement = this.StructureElement;
            }
           
            return new PdfFlowTableCell[] { cell0, cell1 };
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
		internal override void DrawContent(PdfGraphics g, int absoluteIndex, double x, double y, double width, double height)
        {
            this.DrawRectangle(g, absoluteIndex, x, y, width, height);
          
            PdfPen leftPen = GetLeftBorder();

            double leftPenWidth = leftPen != null ? leftPen.Width / 2.0 : 0;

            PdfPen topPen = GetTopBorder();

            double topPenWidth = topPen != null ? topPen.Width / 2.0 : 0;

            PdfPen rightPen = GetRightBorder();

            double rightPenWidth = rightPen != null ? rightPen.Width / 2.0 : 0;

            PdfPen bottomPen = GetBottomBorder();

            double bottomPenWidth = bottomPen != null ? bottomPen.Width / 2.0 : 0;

            double contentWidth = width - InnerMargins.Left - InnerMargins.Right - leftPenWidth - rightPenWidth;
            double contentHeight = height - InnerMargins.Top - InnerMargins.Bottom - topPenWidth - bottomPenWidth;

            this.DrawBorders(g, topPen, rightPen, bottomPen, leftPen, x, y, width, height);

            double contentCellX = x + InnerMargins.Left + leftPenWidth;
            double contentCellY = y + InnerMargins.Top + topPenWidth;
            PdfGraphicAlign vAlign = VerticalAlign;
            switch(vAlign)
            {
                case PdfGraphicAlign.Center:
                    contentCellY = y + (height - GetCellHeight(width)) / 2.0 + InnerMargins.Top + topPenWidth;
                    break;
                case PdfGraphicAlign.Far:
                    contentCellY = y + height - GetCellHeight(width) + InnerMargins.Top + topPenWidth;
                    break;
            }

            double heightOffset = 0;
            PdfVisualRectangle[] rectangles = new PdfVisualRectangle[] { new PdfVisualRectangle(x,y,0,0), new PdfVisualRectangle(), new PdfVisualRectangle() };

            for (int i = 0; i < _content.Count; i++)
            {
                contentCellX = x + InnerMargins.Left + leftPenWidth;
                _content[i].ResetLayout();

                int layout = _content[i].Layout(contentCellX, contentCellY, contentWidth, contentHeight, rectangles, ref heightOffset);
                if (layout == 1)
                {
                    PdfGraphicAlign hAlign = this.HorizontalAlign;
                    switch (hAlign)
                    {
                        case PdfGraphicAlign.Center:
                            contentCellX = x + (width - rectangles[2].Width) / 2.0;
                            break;
                        case PdfGraphicAlign.Far:
                            contentCellX = x + width - rectangles[2].Width;
                            break;
                    }

                    rectangles[0].Left = contentCellX + _content[i].OuterMargins.Left;
                    rectangles[1].Left = contentCellX + _content[i].OuterMargins.Left + _content[i].InnerMargins.Left;
                    rectangles[2].Left = contentCellX;
                }
                _content[i].DrawContent(g, contentCellX, contentCellY, contentWidth, contentHeight, rectangles);

                contentCellY += heightOffset;
            }
        }

        /// <summary>
        /// Sets logical structure element.
        /// </summary>
        /// <param name="tableStructureElement">Table structure element.</param>
        /// <param name="rowStructureElement">Row structure element.</param>
        internal override void SetStructureElement(PdfStructureElement tableStructureElement, PdfStructureElement rowStructureElement)
        {
            if (_structureElement == null)
            {
                _structureElement = rowStructureElement;
            }
            tableStructureElement.AppendChild(_structureElement);

            for(int i = 0; i < _content.Count; i++)
            {
                _content[i].AppendStructure(_structureElement);
            }
        }
	}
}
