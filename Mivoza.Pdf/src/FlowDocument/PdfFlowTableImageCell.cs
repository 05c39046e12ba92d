/*
 * Lays out and paints a table cell that holds one image, scaled to the width the table gives it.
 * GetCellHeight and BreakCell call UpdateImageBounds, which combines the fixed ImageWidth and
 * ImageHeight with the image's aspect ratio into imageBounds. DrawContent places and sizes the
 * image from those bounds without recomputing them. Both measuring steps cache on the last width
 * they saw. BreakCell never cuts the image: it moves it whole into one of two copies, and the
 * other copy becomes an empty separator.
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
    /// Represents image table cell. 
    /// </summary>
    public class PdfFlowTableImageCell : PdfFlowTableCell
    {
        #region Variables

        /// <summary>
        /// Image to draw; when null, DrawContent runs only DrawRectangle and the borders, and the
        /// bounds reset to a default size.
        /// </summary>
        private PdfImage image;

        /// <summary>
        /// Fixed image width, where zero means not fixed; it is capped to the available inner
        /// width.
        /// </summary>
        private double imageWidth;

        /// <summary>
        /// Fixed image height, where zero means not fixed; used alone, it yields to the width cap,
        /// so it may not be kept.
        /// </summary>
        private double imageHeight;

        /// <summary>
        /// Size the image is drawn at, set by UpdateImageBounds and read by GetCellHeight and
        /// DrawContent.
        /// </summary>
        private PdfSize imageBounds;

        /// <summary>
        /// Area width of the last bounds computation; it starts at 0, so a first call with width 0
        /// computes nothing.
        /// </summary>
        private double lastAreaWidth;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableCell"/> class. 
        /// </summary>
        public PdfFlowTableImageCell() :
            this((PdfImage)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableImageCell"/> class. 
        /// </summary>
        /// <param name="image">The source image.</param>
        public PdfFlowTableImageCell(PdfImage image) :
            base()
        {
            this.image = image;
            this.imageBounds = new PdfSize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowTableImageCell"/> class from an existing instance of the <see cref="PdfFlowTableImageCell"/> class. 
        /// </summary>
        /// <param name="source">The source cell.</param>
        public PdfFlowTableImageCell(PdfFlowTableImageCell source)
        {
            //copy image
            this.image = source.image;
            this.imageWidth = source.ImageWidth;
            this.imageHeight = source.imageHeight;

            //copy formatting properties
            this.Background = source.Background;
            // A separate margins object, so zeroing a part's Top or Bottom margin in BreakCell
            // leaves this cell's margins unchanged.
            this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
            // Borders and HasOwnBorders are copied only when the source has borders.
            if (source.Borders != null)
            {
                this.Borders = new PdfFlowContentBorders(source.Borders);
                this.HasOwnBorders = source.HasOwnBorders;
            }
            this.HorizontalAlign = source.HorizontalAlign;
            this.HasHAlign = false;
            this.VerticalAlign = source.VerticalAlign;
            this.HasVAlign = false;
            // The copy keeps the source's computed bounds in a new PdfSize, but its lastAreaWidth
            // starts at 0, so they are recomputed at the first nonzero measuring width.
            this.imageBounds = new PdfSize(source.imageBounds.Width, source.imageBounds.Height);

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
                // Always false, so an image cell never makes PdfFlowTableRow.IsDrawable true.
                return false;
            }
        }

        /// <summary>
        /// Gets or sets cell content.
        /// </summary>
        /// <value>The image.</value>
        public PdfImage Content
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }

        /// <summary>
        /// Gets or sets cell image fixed width.
        /// <para>The value is in 1/72 inch at 100%.</para> 
        /// </summary>
        /// <value>The image width. The default value is 0.</value>
        /// <exception cref="ArgumentOutOfRangeException">The value specified is less than zero.</exception>
        public double ImageWidth
        {
            get
            {
                return this.imageWidth;
            }
            set
            {
                // Negative widths are refused; zero means the width is not fixed.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("ImageWidth");
                }
                this.imageWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets cell image fixed height.
        /// <para>The value is in 1/72 inch at 100%.</para>
        /// </summary>
        /// <value>The image height.The default value is 0.</value>
        /// <exception cref="ArgumentOutOfRangeException">The value specified is less than zero.</exception>
        public double ImageHeight
        {
            get
            {
                return this.imageHeight;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("ImageHeight");
                }
                this.imageHeight = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets imageBounds for an area of the given width, taking border widths that are already
        /// halved. The available width is the area minus both inner margins and both border halves.
        /// When both fixed sizes are set, the width is capped and the height kept, ignoring the
        /// ratio; otherwise the ratio fills in the missing side. Example: width 200, margins 5 and
        /// 5 and border halves 1 and 1 leave 188; an 800x400 image gives ratio 2 and bounds 188x94.
        /// </summary>
        private void UpdateImageBounds(double width, double leftBorderWidth, double rightBorderWidth)
        {
            // Runs only when the width changed since the last call; a new image or fixed size
            // alone does not refresh the bounds.
            if (width != this.lastAreaWidth)
            {
                this.lastAreaWidth = width;
                double imageMaxWidth = width - this.InnerMargins.Left - this.InnerMargins.Right - leftBorderWidth - rightBorderWidth;

                //both has to be specified,ignore image propatrions
                if (this.imageWidth > 0 && this.imageHeight > 0)
                {
                    this.imageBounds = new PdfSize(this.imageWidth > imageMaxWidth ? imageMaxWidth : this.imageWidth, this.imageHeight);
                    return;
                }

                if (this.image != null)
                {
                    // Casting to double makes the division floating point, so the ratio is not
                    // truncated.
                    double ratio = (double)this.image.Width / (double)this.image.Height;
                    if (this.imageWidth > 0)
                    {
                        //cell image with is specifed, correct it
                        this.imageBounds = new PdfSize(this.imageWidth > imageMaxWidth ? imageMaxWidth : this.imageWidth, 0);
                        // The height follows the capped width, keeping the ratio: a fixed width of
                        // 300 with a 188 limit and ratio 2 gives 188x94.
                        this.imageBounds.Height = this.imageBounds.Width / ratio;
                        return;
                    }

                    if (this.imageHeight > 0)
                    {
                        //cell image height is specified, correct width
                        this.imageBounds = new PdfSize(this.imageHeight * ratio, this.imageHeight);

                        //test if need to resize again
                        if (this.imageBounds.Width > imageMaxWidth)
                        {
                            // A height-derived width that overflows is capped and the height
                            // shrinks with it: fixed height 150 with ratio 2 gives width 300,
                            // which becomes 188x94.
                            this.imageBounds.Width = imageMaxWidth;
                            this.imageBounds.Height = this.imageBounds.Width / ratio;
                        }

                        return;
                    }

                    // Nothing is fixed, so the image fills the available width.
                    this.imageBounds = new PdfSize(imageMaxWidth, imageMaxWidth / ratio);
                }
                else
                {
                    // With no image, and not both sizes fixed, there is no ratio, so the bounds go
                    // back to a default PdfSize.
                    this.imageBounds = new PdfSize();
                }
            }
        }

        internal override PdfFlowTableCell Clone()
        {
            // The clone shares the same image object.
            return new PdfFlowTableImageCell(this);
        }

        internal override PdfFlowTableCell CreateEmptyCopy()
        {
            // Keeps the formatting, spans and fixed sizes but drops the image.
            PdfFlowTableImageCell cell = this.Clone() as PdfFlowTableImageCell;
            cell.image = null;
            return cell;
        }

        /// <summary>
        /// Returns the height needed at the given width, cached in _widthForCellHeight and
        /// _cellHeight, and refreshes imageBounds for DrawContent. Example: image height 94,
        /// margins 5 and 5, and top and bottom pens 2 wide give 94 + 10 + 1 + 1 = 106.
        /// </summary>
        internal override double GetCellHeight(double width)
        {
            if (this._widthForCellHeight != width)
            {
                this._widthForCellHeight = width;
                this._cellHeight = 0;

                PdfPen leftBorderPen = this.GetLeftBorder();
                // Half of each pen's width counts, the same halves DrawContent insets by; a
                // missing pen adds nothing.
                double leftBorderWidth = leftBorderPen != null ? leftBorderPen.Width / 2 : 0;
                PdfPen rightBorderPen = this.GetRightBorder();
                double rightBorderWidth = rightBorderPen != null ? rightBorderPen.Width / 2 : 0;
                PdfPen topBorderPen = this.GetTopBorder();
                double topBorderWidth = topBorderPen != null ? topBorderPen.Width / 2 : 0;
                PdfPen bottomBorderPen = this.GetBottomBorder();
                double bottomBorderWidth = bottomBorderPen != null ? bottomBorderPen.Width / 2 : 0;

                this.UpdateImageBounds(width, leftBorderWidth, rightBorderWidth);
                this._cellHeight = this.imageBounds.Height + this.InnerMargins.Top + this.InnerMargins.Bottom + topBorderWidth + bottomBorderWidth;
            }
            return this._cellHeight;
        }

        /// <summary>
        /// Splits the cell where height is available. The whole image stays in the front part only
        /// when the full cell height is strictly less than height; at equal or greater height it
        /// moves to the back part. The other part is an empty separator. Example: a 106-high cell
        /// fits with 120 available, but not with 106.
        /// </summary>
        internal override PdfFlowTableCell[] BreakCell(double width, double height)
        {
            PdfFlowTableImageCell frontPart = null;
            PdfFlowTableImageCell backPart = this;

            if (this.GetCellHeight(width) < height)
            {
                frontPart = new PdfFlowTableImageCell(this);
                // The parts meet at the break, so the front part loses its bottom margin and the
                // back part its top margin.
                frontPart.InnerMargins.Bottom = 0;
                frontPart.ColSpan = this.ColSpan;
                frontPart.RowSpan = this.RowSpan;

                backPart = new PdfFlowTableImageCell(this);
                backPart.image = null;
                backPart.InnerMargins.Top = 0;
                backPart.ColSpan = this.ColSpan;
                backPart.RowSpan = this.RowSpan;
                backPart.IsSeparator = true;
            }
            else
            {
                frontPart = new PdfFlowTableImageCell(this);
                frontPart.image = null;
                frontPart.InnerMargins.Bottom = 0;
                frontPart.ColSpan = this.ColSpan;
                frontPart.RowSpan = this.RowSpan;
                frontPart.IsSeparator = true;

                backPart = new PdfFlowTableImageCell(this);
                backPart.InnerMargins.Top = 0;
                backPart.ColSpan = this.ColSpan;
                backPart.RowSpan = this.RowSpan;
            }

            if (frontPart != null)
            {
                // Both parts share this cell's structure element, so the part holding the image
                // appends its figure there.
                frontPart.StructureElement = this._structureElement;
            }

            if (backPart != null)
            {
                backPart.StructureElement = this._structureElement;
            }

            return new PdfFlowTableCell[] { frontPart, backPart };
        }

        /// <summary>
        /// Paints at (x, y) in visual coordinates, with Far vertical alignment ending at y +
        /// cellHeight. DrawRectangle runs first, then the borders, then the image on top.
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

            if (this.image != null)
            {
                // Near placement, the default, starts inside the left and top margins and border
                // halves.
                double drawX = x + this.InnerMargins.Left + leftBorderWidth;
                double drawY = y + this.InnerMargins.Top + topBorderWidth;
                //horizontal align
                switch (this.GetHAlign(inRow))
                {
                    case PdfGraphicAlign.Center:
                        // Centering ignores margins and borders: x 0, cell width 200 and image
                        // width 188 give 6.
                        drawX = x + cellWidth / 2 - this.imageBounds.Width / 2;
                        break;
                    case PdfGraphicAlign.Far:
                        // Far alignment ends at the right margin and border half: 200 - 5 - 1 -
                        // 188 gives 6.
                        drawX = x + cellWidth - this.InnerMargins.Right - rightBorderWidth - this.imageBounds.Width; break;
                    default: break;
                }

                //vertical align
                switch (this.GetVAlign(inRow))
                {
                    case PdfGraphicAlign.Center:
                        drawY = y + cellHeight / 2 - this.imageBounds.Height / 2; break;
                    case PdfGraphicAlign.Far:
                        drawY = y + cellHeight - this.InnerMargins.Bottom - bottomBorderWidth - this.imageBounds.Height; break;
                    default: break;
                }

                PdfStructureElement imageStructureElement = null;

                // Only a cell with a structure element tags the image. An image with its own
                // element is reused without a Begin/End pair; otherwise a new Figure is opened
                // before drawing and closed afterward.
                if (this._structureElement != null)
                {
                    if (this.image.StructureElement != null)
                    {
                        imageStructureElement = this.image.StructureElement;
                    }
                    else
                    {
                        imageStructureElement = new PdfStructureElement("Figure");
                        imageStructureElement.ActualText = "Image";
                        imageStructureElement.AlternateDescription = "Image";
                        graphics.BeginStructureElement(imageStructureElement);
                    }

                    // The figure is appended under the cell's element in both cases.
                    this._structureElement.AppendChild(imageStructureElement);
                }

                PdfSize position = graphics.DrawImage(this.image, drawX, drawY, this.imageBounds.Width, this.imageBounds.Height);

                if (imageStructureElement != null)
                {
                    // The BBox attribute is added only for page containers, from the drawn
                    // rectangle converted to standard page coordinates.
                    PdfPage page = graphics.GraphicsContainer as PdfPage;
                    if (page != null)
                    {
                        PdfStandardRectangle rectangle = page.ConvertVisualRectangleToStandardRectangle(new PdfVisualRectangle(drawX, drawY, this.imageBounds.Width, this.imageBounds.Height));
                        PdfStructureElementAttribute attribute = new PdfStructureElementAttribute();
                        attribute.CosDictionary[PdfNames.BBox] = rectangle.MediaBoxArray;
                        if (imageStructureElement.Attributes == null)
                        {
                            imageStructureElement.Attributes = new PdfStructureElementAttributeCollection();
                        }
                        imageStructureElement.Attributes.Add(attribute);
                    }

                    // Ends only the element opened above, matched by the same test.
                    if (this.image.StructureElement == null)
                    {
                        graphics.EndStructureElement();
                    }
                }
            }
        }

        #endregion Methods
    }

}
