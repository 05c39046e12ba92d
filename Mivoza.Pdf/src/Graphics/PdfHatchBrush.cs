/*
 * Builds a hatch fill as a coloured tiling pattern: each constructor creates a pattern tile of the
 * given size, and UpdatePattern redraws that tile whenever the style, hatch pen or background
 * brush changes. The tile is drawn through the pattern's own PdfGraphics. When the brush fills an
 * area, the tile repeats, so lines placed on tile edges or through tile centres join into
 * continuous hatching.
 */
#pragma warning disable 1591

namespace Mivoza.Pdf.Graphics
{
    public class PdfHatchBrush : PdfPatternBrush
    {
        PdfHatchBrushStyle style;

        PdfPen hatchPen;
        PdfBrush backgroundBrush;

        /// <summary>
        /// The default tile is 20 by 20 units with the Cross style.
        /// </summary>
        public PdfHatchBrush() : this(20d, 20d)
        {

        }

        /// <summary>
        /// this() has already drawn a Cross tile, and the Style setter redraws only if the new
        /// style differs from Cross.
        /// </summary>
        public PdfHatchBrush(PdfHatchBrushStyle style) : this()
        {
            Style = style;
        }

        public PdfHatchBrush(double width, double height) : this(width, height, PdfHatchBrushStyle.Cross)
        {

        }

        /// <summary>
        /// The pattern colour built here is passed to the base brush and read back through its
        /// color field by Width, Height and UpdatePattern. The pen defaults to black with width 1,
        /// and there is no background, so the first tile holds only the hatch lines.
        /// </summary>
        public PdfHatchBrush(double width, double height, PdfHatchBrushStyle style) : base(new PdfPatternColor(new PdfPatternColorSpace(new PdfColoredTilingPattern(width, height))))
        {
            this.style = style;
            hatchPen = new PdfPen(PdfRgbColor.Black, 1d);
            backgroundBrush = null;
            UpdatePattern();
        }

        public PdfHatchBrushStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                // Setting the same style again keeps the existing tile and does not redraw it.
                if (style != value)
                {
                    style = value;
                    UpdatePattern();
                }
            }
        }

        public PdfPen HatchColor
        {
            get
            {
                return hatchPen;
            }
            // Unlike Style, this setter redraws even if the same pen is assigned again. A null pen
            // leaves only the background in the tile.
            set
            {
                hatchPen = value;
                UpdatePattern();
            }
        }

        public PdfBrush HatchBackgroundColor
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                backgroundBrush = value;
                UpdatePattern();
            }
        }

        /// <summary>
        /// The tile size is fixed at construction, so Width and Height have no setters.
        /// </summary>
        public double Width
        {
            get
            {
                return ((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Width;
            }
        }

        public double Height
        {
            get
            {
                return ((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Height;
            }
        }

        /// <summary>
        /// Clears the tile's content and redraws all of it. The background rectangle is drawn first
        /// so the hatch paints over it. An unmatched style leaves only the background.
        /// </summary>
        void UpdatePattern()
        {
            double width = Width;
            double height = Height;

            PdfGraphics tileGraphics = ((color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Graphics;
            tileGraphics.ClearContent();
            tileGraphics.GraphicsContainer.SplitPage();

            if (backgroundBrush != null)
            {
                tileGraphics.DrawRectangle(backgroundBrush, 0, 0, width, height);
            }

            if (hatchPen != null)
            {
                switch (style)
                {
                    case PdfHatchBrushStyle.Cross:
                        DrawCross(tileGraphics, width, height);
                        break;
                    case PdfHatchBrushStyle.DiagonalCross:
                        DrawDiagonalCross(tileGraphics, width, height);
                        break;
                    case PdfHatchBrushStyle.ForwardDiagonal:
                        DrawForwardDiagonal(tileGraphics, width, height);
                        break;
                    case PdfHatchBrushStyle.BackwardDiagonal:
                        DrawBackwardDiagonal(tileGraphics, width, height);
                        break;
                    case PdfHatchBrushStyle.Horizontal:
                        DrawHorizontal(tileGraphics, width, height);
                        break;
                    case PdfHatchBrushStyle.Vertical:
                        DrawVertical(tileGraphics, width, height);
                        break;
                    case PdfHatchBrushStyle.CheckerBoard:
                        DrawCheckerBoard(tileGraphics, width, height);
                        break;
                    case PdfHatchBrushStyle.LargeDiamond:
                        DrawDiamond(tileGraphics, 0, 0, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallDiamond:
                        // The small shapes are half the tile size and inset by a quarter on each
                        // side, which centres them. For a 20 by 20 tile the diamond spans (5,5) to
                        // (15,15).
                        DrawDiamond(tileGraphics, width / 4, height / 4, width / 2, height / 2);
                        break;
                    case PdfHatchBrushStyle.LargeDisc:
                        DrawDisc(tileGraphics, 0, 0, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallDisc:
                        DrawDisc(tileGraphics, width / 4, height / 4, width / 2, height / 2);
                        break;
                    case PdfHatchBrushStyle.LargeCircle:
                        DrawCircle(tileGraphics, 0, 0, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallCircle:
                        DrawCircle(tileGraphics, width / 4, height / 4, width / 2, height / 2);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Both lines pass through the tile centre, so repeated tiles form a grid with a spacing of
        /// one tile width and one tile height.
        /// </summary>
        void DrawCross(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, width / 2, 0, width / 2, height);
            graphics.DrawLine(hatchPen, 0, height / 2, width, height / 2);
        }

        void DrawDiagonalCross(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, 0, 0, width, height);
            graphics.DrawLine(hatchPen, 0, height, width, 0);
        }

        /// <summary>
        /// Each line satisfies x/width + y/height = k, with k equal to 0, 1 and 2. The k=0 and k=2
        /// lines run beyond the tile and only graze its corners. Drawing them means the parts of a
        /// wide pen that fall inside the tile near those corners are painted, so the stroke stays
        /// unbroken where tiles meet.
        /// </summary>
        void DrawForwardDiagonal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, -width, height, width, -height);
            graphics.DrawLine(hatchPen, 0, height, width, 0);
            graphics.DrawLine(hatchPen, 0, 2 * height, 2 * width, 0);
        }

        /// <summary>
        /// This is the mirrored form of DrawForwardDiagonal: the lines satisfy y/height - x/width =
        /// k, with k equal to 1, 0 and -1.
        /// </summary>
        void DrawBackwardDiagonal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, -width, 0, width, 2 * height);
            graphics.DrawLine(hatchPen, 0, 0, width, height);
            graphics.DrawLine(hatchPen, 0, -height, 2 * width, height);
        }

        void DrawHorizontal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, 0, height / 2, width, height / 2);
        }

        void DrawVertical(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(hatchPen, width / 2, 0, width / 2, height);
        }

        /// <summary>
        /// Fills two diagonally opposite quarters with the pen's colour, and the pen width plays no
        /// part. A pattern colour needs a PdfPatternBrush, while any other colour can use a plain
        /// PdfBrush. Repeated tiles give alternating squares of half the tile size.
        /// </summary>
        void DrawCheckerBoard(PdfGraphics graphics, double width, double height)
        {
            PdfBrush patBrush = null;
            PdfPatternColor patColor = hatchPen.Color as PdfPatternColor;
            if (patColor != null)
            {
                patBrush = new PdfPatternBrush(patColor);
            }
            else
            {
                patBrush = new PdfBrush(hatchPen.Color);
            }
            graphics.DrawRectangle(patBrush, 0, 0, width / 2, height / 2);
            graphics.DrawRectangle(patBrush, width / 2, height / 2, width / 2, height / 2);
        }

        void DrawDiamond(PdfGraphics graphics, double x, double y, double width, double height)
        {
            PdfBrush patBrush = null;
            PdfPatternColor patColor = hatchPen.Color as PdfPatternColor;
            if (patColor != null)
            {
                patBrush = new PdfPatternBrush(patColor);
            }
            else
            {
                patBrush = new PdfBrush(hatchPen.Color);
            }
            // The corners are the midpoints of the bounding rectangle's sides. For a full 20 by 20
            // tile they are (0,10), (10,0), (20,10) and (10,20).
            PdfPath path = new PdfPath();
            path.StartSubpath(x, y + height / 2);
            path.AddLineTo(x + width / 2, y);
            path.AddLineTo(x + width, y + height / 2);
            path.AddLineTo(x + width / 2, y + height);
            path.CloseSubpath();
            graphics.DrawPath(patBrush, path);
        }

        void DrawDisc(PdfGraphics graphics, double x, double y, double width, double height)
        {
            PdfBrush patBrush = null;
            PdfPatternColor patColor = hatchPen.Color as PdfPatternColor;
            if (patColor != null)
            {
                patBrush = new PdfPatternBrush(patColor);
            }
            else
            {
                patBrush = new PdfBrush(hatchPen.Color);
            }
            // A disc is the ellipse filled with the pen's colour.
            graphics.DrawEllipse(patBrush, x, y, width, height);
        }

        void DrawCircle(PdfGraphics graphics, double x, double y, double width, double height)
        {
            // A circle is only the outline of the ellipse, drawn with the pen's own width.
            graphics.DrawEllipse(hatchPen, x, y, width, height);
        }
    }
}
