using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Writes path and colour operators straight into the content stream of a graphics object,
    /// in its coordinates, for drawings made of many small shapes filled at once (the modules of
    /// a 2D barcode). The fill colour goes through the graphics state, so later drawing on the
    /// graphics knows it.
    /// </summary>
    internal class PdfContentStream
    {
        private PdfGraphics graphics;
        private PdfColorSpace fillColorSpace;

        internal PdfContentStream(PdfGraphics graphics)
        {
            this.graphics = graphics;
        }

        private Stream Stream
        {
            get { return this.graphics.ContentStream.InternalStream; }
        }

        /// <summary>
        /// Sets the colour space that SetFillColor's components belong to.
        /// </summary>
        internal void SetFillColorSpace(PdfColorSpace colorSpace)
        {
            this.fillColorSpace = colorSpace;
        }

        /// <summary>
        /// Sets the fill colour from its components in the fill colour space.
        /// </summary>
        internal void SetFillColor(double[] components)
        {
            PdfBrush brush = new PdfBrush(this.fillColorSpace.CreateColor(components));
            this.graphics.CurrentGraphicsState.WriteBrushChanges(this.Stream, brush, this.graphics.GraphicsContainer);
        }

        /// <summary>
        /// Adds a closed rectangle with its top-left corner at x, y to the current path.
        /// </summary>
        internal void Rectangle(double x, double y, double width, double height)
        {
            ContentStreamWriter.DrawRectangle(this.Stream, x, y, width, height, 0);
        }

        /// <summary>
        /// Fills the current path and ends it.
        /// </summary>
        internal void FillPath(PdfFillMode fillMode)
        {
            if (fillMode == PdfFillMode.EvenOdd)
            {
                ContentStreamWriter.FillEvenOdd(this.Stream);
            }
            else
            {
                ContentStreamWriter.Fill(this.Stream);
            }
        }
    }
}
