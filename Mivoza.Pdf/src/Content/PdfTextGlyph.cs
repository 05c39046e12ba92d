using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents the character glyph extracted from PDF page.
    /// </summary>
    public sealed class PdfTextGlyph
    {
        private int charCode;
        private int charCodeSize;
        private string charString;
        private PdfPoint[] corners;

        internal PdfTextGlyph()
        {
            // Four points exist from the start so Width and Height can index corners 0, 1 and 3
            // before any are assigned.
            corners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
            // Defaults to a one-byte code.
            charCodeSize = 1;
        }

        internal int CharCode
        {
            get { return charCode; } // source character code
            set { charCode = value; }
        }

        internal int CharCodeSize
        {
            get { return charCodeSize; } // source character code size
            set { charCodeSize = value; }
        }

        /// <summary>
        /// Gets the text of the current glyph.
        /// </summary>
        public string Text
        {
            get { return charString; }
            internal set { charString = value; }
        }

        /// <summary>
        /// Gets the PdfPoint array of glyph boundaries.
        /// </summary>
        public PdfPoint[] GlyphCorners
        {
            get { return corners; }
            internal set { corners = value; }
        }

        /// <summary>
        /// Gets the width of the glyph corners quad.
        /// </summary>
        public double Width
        {
            get
            {
                var p1 = corners[0];
                var p2 = corners[1];
                // Edge length from corner 0 to corner 1, so a rotated quad still gives its true
                // width; corners (0,0) and (3,4) give 5.
                return Math.Sqrt((p1.X - p2.X)*(p1.X-p2.X) + (p1.Y - p2.Y)*(p1.Y - p2.Y));
            }
        }

        /// <summary>
        /// Gets the height of the glyph corners quad.
        /// </summary>
        public double Height
        {
            get
            {
                var p1 = corners[0];
                var p2 = corners[3];
                // Measured along the edge from corner 0 to corner 3, the side next to the width
                // edge.
                return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
            }
        }

        public override string ToString()
        {
            return charString;
        }
    }
}
