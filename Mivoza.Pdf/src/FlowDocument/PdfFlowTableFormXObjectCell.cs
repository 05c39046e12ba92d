/*
 * Lays out and paints a table cell that holds one form XObject, scaled to fit the width the table
 * gives the cell. GetCellHeight and BreakCell call UpdateContentBounds, which turns the fixed
 * FormXObjectWidth and FormXObjectHeight and the content's own aspect ratio into imageBounds.
 * DrawContent reads those bounds but never computes them, so it relies on GetCellHeight having run
 * for the cell's width. Both steps cache on the last width they saw. Splitting never cuts the
 * content: BreakCell moves it whole into one of two copies and leaves the other as an empty
 * separator.
 */
#region Using Directives
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
#endregion Using Directives

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents form x object table cell. 
    /// </summary>
    public class PdfFlowTableFormXObjectCell : PdfFlowTableCell
    {
        #region Variables

        /// <summary>
        /// Form XObject to draw; when null, DrawContent runs only DrawRectangle and the borders.
        /// </summary>
        private PdfFormXObject content;

        /// <summary>
        /// Fixed content width, where zero means not fixed; it is capped to the available inner
        /// width, and when no fixed height is set the height follows from the aspect ratio.
        /// </summary>
        private double formXObjectWidth;

        /// <summary>
        /// Fixed content height, where zero means not fixed; used alone, it sets the width through
        /// the aspect ratio unless that width overflows the available space.
        /// </summary>
        private double formXObjectHeight;

        /// <summary>
        /// Size the content is drawn at, computed by UpdateContentBounds and read by GetCellHeight
        /// and DrawContent.
        /// </summary>
        private PdfSize imageBounds;

        /// <summary>
        /// Area width of the last UpdateContentBounds computation; it starts at 0, so a first call
        /// with width 0 computes nothing.
        /// </summary>
        private double lastAreaWidth;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableCell"/> class. 
        /// </summary>
        public PdfFlowTableFormXObjectCell() :
            this((PdfFormXObject)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableFormXObjectCell"/> class. 
        /// </summary>
        /// <param name="content">The source content.</param>
        public PdfFlowTableFormXObjectCell(PdfFormXObject content) :
            base()
        {
            this.content = content;
            this.imageBounds = new PdfSize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableFormXObjectCell"/> class from an existing instance of the <see cref="PdfFlowTableFormXObjectCell"/> class. 
        /// </summary>
        /// <param name="source">The source cell.</param>
        public PdfFlowTableFormXObjectCell(PdfFlowTableFormXObjectCell source)
        {
            //copy content
            this.content = source.content;
            // Fixed sizes are copied, but imageBounds is reset below and lastAreaWidth starts at
            // 0, so the copy recomputes its bounds the first time it is measured at a nonzero
            // width.
            this.formXObjectWidth = source.formXObjectWidth;
            this.formXObjectHeight = source.formXObjectHeight;

            //copy formatting properties
            this.Background = source.Background;
            // A separate margins object, so BreakCell can zero the Top or Bottom margin of a part
            // without touching this cell's margins.
            this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
            // Borders, and HasOwnBorders with them, are copied only when the source has borders;
            // otherwise the copy keeps its defaults.
            if (source.Borders != null)
            {
                this.Borders = new PdfFlowContentBorders(source.Borders);
                this.HasOwnBorders = source.HasOwnBorders;
            }
            this.HorizontalAlign = source.HorizontalAlign;
            this.HasHAlign = false;
            this.VerticalAlign = source.VerticalAlign;
            this.HasVAlign = false;
            this.imageBounds = new PdfSize();

            //copy span
            this.ColSpan = source.ColSpan;
            this.RowSpan = source.RowSpan;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the format editor.
        /// </summary>
        /// <value>The format editor.</value>
        internal override bool IsDrawable
        {
            get
            {
                // Always false, so this cell never makes its row report as drawable, since
                // PdfFlowTableRow.IsDrawable ORs the flags of its cells.
                return false;
            }
        }

        /// <summary>
        /// Gets or sets cell content.
        /// </summary>
        /// <value>The form XObject.</value>
        public PdfFormXObject Content
        {
            get
            {
                return this.content;
            }
            set
            {
                this.content = value;
            }
        }

        /// <summary>
        /// Gets or sets cell content fixed width.
        /// <para>The value is in 1/72 inch at 100%.</para> 
        /// </summary>
        /// <value>The width. The default value is 0.</value>
        /// <exception cref="ArgumentOutOfRangeException">The value specified is less than zero.</exception>
        public double FormXObjectWidth
        {
            get
            {
                return this.formXObjectWidth;
            }
            set
            {
                // Negative widths are refused; zero is allowed and means the width is not fixed.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("FormXObjectWidth");
                }
                this.formXObjectWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets cell content fixed height.
        /// <para>The value is in 1/72 inch at 100%.</para>
        /// </summary>
        /// <value>The height.The default value is 0.</value>
        /// <exception cref="ArgumentOutOfRangeException">The value specified is less than zero.</exception>
        public double FormXObjectHeight
        {
            get
            {
                return this.formXObjectHeight;
            }
            set
            {
                // Zero is allowed and means the height is not fixed.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("FormXObjectHeight");
                }
                this.formXObjectHeight = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets imageBounds for a cell area of the given width, taking border widths that are
        /// already halved. The available width is the area minus both inner margins and both border
        /// halves, and every branch caps the width to it. When both fixed sizes are set, the width
        /// is capped, the height is kept and the aspect ratio is ignored; otherwise the content's
        /// width-to-height ratio fills in the missing side. Example: width 200, margins 5 and 5 and
        /// border halves 1 and 1 give 188; content 400x200 (ratio 2) with no fixed size gives
        /// 188x94.
        /// </summary>
        private void UpdateContentBounds(double width, double leftBorderWidth, double rightBorderWidth)
        {
            // Recomputes only when the width differs from the last call; changing the content or a
            // fixed size alone leaves the cached bounds as they are.
            if (width != this.lastAreaWidth)
            {
                this.lastAreaWidth = width;
                double formXObjectMaxWidth = width - this.InnerMargins.Left - this.InnerMargins.Right - leftBorderWidth - rightBorderWidth;

                //both has to be specified,ignore image propatrions
                if (this.formXObjectWidth > 0 && this.formXObjectHeight > 0)
                {
                    this.imageBounds = new PdfSize(this.formXObjectWidth > formXObjectMaxWidth ? formXObjectMaxWidth : this.formXObjectWidth, this.formXObjectHeight);
                    return;
                }

                // With no content, and not both sizes fixed, there is no ratio to use, so
                // imageBounds keeps whatever value it had.
                if (this.content != null)
                {
                    double ratio = this.content.Width / this.content.Height;
                    if (this.formXObjectWidth > 0)
                    {
                        //cell content with is specifed, correct it
                        this.imageBounds = new PdfSize(this.formXObjectWidth > formXObjectMaxWidth ? formXObjectMaxWidth : this.formXObjectWidth, 0);
                        // The height follows the capped width, so capping keeps the aspect ratio:
                        // a fixed width of 300 over a 188 limit with ratio 2 gives 188x94.
                        this.imageBounds.Height = this.imageBounds.Width / ratio;
                        return;
                    }

                    if (this.formXObjectHeight > 0)
                    {
                        //cell content height is specified, correct width
                        this.imageBounds = new PdfSize(this.formXObjectHeight * ratio, this.formXObjectHeight);

                        //test if need to resize again
                        if (this.imageBounds.Width > formXObjectMaxWidth)
                        {
                            // The width derived from the height overflowed, so it is capped and
                            // the height shrinks with it: fixed height 150 with ratio 2 gives
                            // width 300, which against a 188 limit becomes 188x94, so the fixed
                            // height is not kept.
                            this.imageBounds.Width = formXObjectMaxWidth;
                            this.imageBounds.Height = this.imageBounds.Width / ratio;
                        }



                        return;
                    }

                    // Nothing is fixed, so the content fills the available width and its height
                    // follows the ratio.
                    this.imageBounds = new PdfSize(formXObjectMaxWidth, formXObjectMaxWidth / ratio);
                }
            }
        }

        internal override PdfFlowTableCell Clone()
        {
            // The clone refers to the same content object as this cell.
            return new PdfFlowTableFormXObjectCell(this);
        }

        internal override PdfFlowTableCell CreateEmptyCopy()
        {
            // Keeps the formatting, spans and fixed sizes but drops the content, so the copy draws
            // only its rectangle and borders.
            PdfFlowTableFormXObjectCell cell = this.Clone() as PdfFlowTableFormXObjectCell;
            cell.content = null;
            return cell;
        }

        /// <summary>
        /// Returns the height the cell needs at the given width, cached in the base fields
        /// _widthForCellHeight and _cellHeight so repeated calls at one width do no work. It also
        /// refreshes imageBounds for DrawContent. Example: content height 94, margins 5 and 5, and
        /// top and bottom pens 2 wide give 94 + 10 + 1 + 1 = 106.
        /// </summary>
        internal override double GetCellHeight(double width)
        {
            if (this._widthForCellHeight != width)
            {
                this._widthForCellHeight = width;
                this._cellHeight = 0;

                PdfPen leftBorderPen = this.GetLeftBorder();
                // Only half of each pen's width is counted, the same halves DrawContent uses to
                // inset the content; a side with no pen adds nothing.
                double leftBorderWidth = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;
                PdfPen rightBorderPen = this.GetRightBorder();
                double rightBorderWidth = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;
                PdfPen topBorderPen = this.GetTopBorder();
                double topBorderWidth = topBorderPen != null ? topBorderPen.Width / 2 : 0;
                PdfPen bottomBorderPen = this.GetBottomBorder();
                double bottomBorderWidth = bottomBorderPen != null ? bottomBorderPen.Width / 2 : 0;

                this.UpdateContentBounds(width, leftBorderWidth, rightBorderWidth);
                this._cellHeight = this.imageBounds.Height + this.InnerMargins.Top + this.InnerMargins.Bottom + topBorderWidth + bottomBorderWidth;
            }
            return this._cellHeight;
        }

        /// <summary>
        /// Splits the cell where only height is available, without cutting the content. The whole
        /// content goes to the front part when the full cell height is strictly less than height,
        /// and to the back part otherwise; the other part is an empty separator. Example: a
        /// 106-high cell with 120 available keeps its content in front, while with 106 or 100
        /// available the content moves to the back.
        /// </summary>
        internal override PdfFlowTableCell[] BreakCell(double width, double height)
        {
            PdfFlowTableFormXObjectCell frontPart = null;
            PdfFlowTableFormXObjectCell backPart = this;

            if (this.GetCellHeight(width) < height)
            {
                frontPart = new PdfFlowTableFormXObjectCell(this);
                // The parts meet at the break, so the front part drops its bottom margin and the
                // back part drops its top margin.
                frontPart.InnerMargins.Bottom = 0;
                frontPart.ColSpan = this.ColSpan;
                frontPart.RowSpan = this.RowSpan;

                backPart = new PdfFlowTableFormXObjectCell(this);
                backPart.content = null;
                backPart.InnerMargins.Top = 0;
                backPart.ColSpan = this.ColSpan;
                backPart.RowSpan = this.RowSpan;
                backPart.IsSeparator = true;
            }
            else
            {
                frontPart = new PdfFlowTableFormXObjectCell(this);
                frontPart.content = null;
                frontPart.InnerMargins.Bottom = 0;
                frontPart.ColSpan = this.ColSpan;
                frontPart.RowSpan = this.RowSpan;
                frontPart.IsSeparator = true;

                backPart = new PdfFlowTableFormXObjectCell(this);
                backPart.InnerMargins.Top = 0;
                backPart.ColSpan = this.ColSpan;
                backPart.RowSpan = this.RowSpan;
            }

            if (frontPart != null)
            {
                // Both parts point to this cell's structure element, so whichever part draws the
                // content appends its figure under that same element.
                frontPart.StructureElement = this._structureElement;
            }

            if (backPart != null)
            {
                backPart.StructureElement = this._structureElement;
            }

            return new PdfFlowTableCell[] { frontPart, backPart };
        }

        /// <summary>
        /// Paints the cell at (x, y) in visual coordinates, where Far vertical alignment ends at y
        /// + cellHeight. DrawRectangle runs first, then the borders, and then the content on top at
        /// the size held in imageBounds.
        /// </summary>
        internal override void DrawContent(PdfGraphics graphics, int inRow, double x, double y, double cellWidth, double cellHeight)
        {
            this.DrawRectangle(graphics, inRow, x, y, cellWidth, cellHeight);

            PdfPen leftBorderPen = this.GetLeftBorder();
            double leftBorderWidth = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;
            PdfPen rightBorderPen = this.GetRightBorder();
            double rightBorderWidth = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;
            PdfPen topBorderPen = this.GetTopBorder();
            double topBorderWidth = topBorderPen != null ? topBorderPen.Width / 2 : 0;
            PdfPen bottomBorderPen = this.GetBottomBorder();
            double bottomBorderWidth = bottomBorderPen != null ? bottomBorderPen.Width / 2 : 0;

            this.DrawBorders(graphics, topBorderPen, rightBorderPen, bottomBorderPen, leftBorderPen, x, y, cellWidth, cellHeight);

            if (this.content != null)
            {
                // Near placement, the default, starts inside the left and top margins and border
                // halves.
                double drawX = x + this.InnerMargins.Left + leftBorderWidth;
                double drawY = y + this.InnerMargins.Top + topBorderWidth;
                //horizontal align
                switch (this.GetHAlign(inRow))
                {
                    case PdfGraphicAlign.Center:
                        // Centering uses the full cell width and ignores margins and borders: x 0,
                        // cell width 200 and content width 188 give drawX 6.
                        drawX = x + cellWidth / 2 - this.imageBounds.Width / 2;
                        break;
                    case PdfGraphicAlign.Far:
                        // Far alignment ends at the right margin and border half: 200 - 5 - 1 -
                        // 188 gives drawX 6.
                        drawX = x + cellWidth - this.InnerMargins.Right - rightBorderWidth - this.imageBounds.Width; break;
                    default: break;
                }

                //vertical align
                switch (this.GetVAlign(inRow))
                {
                    case PdfGraphicAlign.Center:
                        // Vertical centering likewise uses the full cell height, ignoring margins
                        // and borders.
                        drawY = y + cellHeight / 2 - this.imageBounds.Height / 2; break;
                    case PdfGraphicAlign.Far:
                        drawY = y + cellHeight - this.InnerMargins.Bottom - bottomBorderWidth - this.imageBounds.Height; break;
                    default: break;
                }

                PdfStructureElement formXObjectStructureElement = null;

                // Tagging happens only when the cell has a structure element. Content that carries
                // its own element is reused with no Begin/End pair; otherwise a new Figure element
                // is opened on the graphics before drawing, so the drawing falls inside it.
                if (this._structureElement != null)
                {
                    if (this.content.StructureElement != null)
                    {
                        formXObjectStructureElement = this.content.StructureElement;
                    }
                    else
                    {
                        formXObjectStructureElement = new PdfStructureElement("Figure");
                        formXObjectStructureElement.ActualText = "Form XObject";
                        formXObjectStructureElement.AlternateDescription = "Form XObject";
                        graphics.BeginStructureElement(formXObjectStructureElement);
                    }

                    // Either way, the figure becomes a child of the cell's element.
                    this._structureElement.AppendChild(formXObjectStructureElement);
                }

                graphics.DrawFormXObject(this.content, drawX, drawY, this.imageBounds.Width, this.imageBounds.Height);

                if (formXObjectStructureElement != null)
                {
                    // The BBox attribute is added only when the graphics draws on a page,
                    // converting the drawn visual rectangle to the page's standard rectangle;
                    // other containers get no BBox.
                    PdfPage page = graphics.GraphicsContainer as PdfPage;
                    if (page != null)
                    {
                        PdfStandardRectangle rectangle = page.ConvertVisualRectangleToStandardRectangle(new PdfVisualRectangle(drawX, drawY, this.imageBounds.Width, this.imageBounds.Height));
                        PdfStructureElementAttribute attribute = new PdfStructureElementAttribute();
                        attribute.CosDictionary[PdfNames.BBox] = rectangle.MediaBoxArray;
                        if (formXObjectStructureElement.Attributes == null)
                        {
                            formXObjectStructureElement.Attributes = new PdfStructureElementAttributeCollection();
                        }
                        formXObjectStructureElement.Attributes.Add(attribute);
                    }

                    if (this.content.StructureElement == null)
                    {
                        // Closes the element opened above, matched by the same
                        // content.StructureElement test.
                        graphics.EndStructureElement();
                    }
                }
            }
        }

        #endregion Methods
    }

}
