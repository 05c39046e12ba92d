using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Drawing target of a barcode: paints the bars as filled rectangles and the human readable
    /// text into its box on the graphics set by the barcode before rendering.
    /// </summary>
    internal class BarcodeRenderer
    {
        private PdfGraphics graphics;

        internal BarcodeRenderer()
        {
        }

        internal PdfGraphics Graphics
        {
            get { return graphics; }
            set { graphics = value; }
        }

        /// <summary>
        /// Fills a rectangle (a bar or the background) with the colour.
        /// </summary>
        internal void FillRectangle(double x, double y, double width, double height, PdfColor color)
        {
            graphics.DrawRectangle(new PdfBrush(color), x, y, width, height);
        }

        /// <summary>
        /// Writes the text centred in the box.
        /// </summary>
        internal void DrawText(string text, PdfFont font, double x, double y, double width, double height,
            double textWidth, PdfStringVerticalAlign verticalAlign, PdfColor textColor, PdfColor backgroundColor)
        {
            DrawText(text, font, x, y, width, height, textWidth, PdfStringHorizontalAlign.Center, verticalAlign, textColor, backgroundColor);
        }

        /// <summary>
        /// Writes the text in the box with the given alignment; with a background colour the
        /// text's width (textWidth) is cleared first, so bars never show through the text.
        /// </summary>
        internal void DrawText(string text, PdfFont font, double x, double y, double width, double height,
            double textWidth, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign,
            PdfColor textColor, PdfColor backgroundColor)
        {
            if (string.IsNullOrEmpty(text) || font == null)
            {
                return;
            }

            if (backgroundColor != null && textWidth > 0)
            {
                double left = x;
                if (horizontalAlign == PdfStringHorizontalAlign.Center)
                {
                    left = x + (width - textWidth) / 2;
                }
                else if (horizontalAlign == PdfStringHorizontalAlign.Right)
                {
                    left = x + width - textWidth;
                }
                graphics.DrawRectangle(new PdfBrush(backgroundColor), left, y, textWidth, height);
            }

            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions(font, null, new PdfBrush(textColor));
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
            layout.X = x;
            layout.Y = y;
            layout.Width = width;
            layout.Height = height;
            layout.HorizontalAlign = horizontalAlign;
            layout.VerticalAlign = verticalAlign;
            graphics.DrawString(text, appearance, layout);
        }
    }
}
