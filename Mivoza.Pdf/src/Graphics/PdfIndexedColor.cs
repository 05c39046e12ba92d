using System;
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an indexed color.
    /// </summary>
    public class PdfIndexedColor : PdfColor
    {
        private int m_index;

        /// <summary>
        /// Creates new PdfIndexedColor.
        /// </summary>
        /// <param name="colorSpace"></param>
        public PdfIndexedColor(PdfIndexedColorSpace colorSpace) : base(colorSpace)
        {
            if (colorSpace == null)
            {
                throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");
            }

        }

        /// <summary>
        /// Gets or sets the index of the color.
        /// </summary>
        public int ColorIndex
        {
            get
            {
                return m_index;
            }
            set
            {
                PdfIndexedColorSpace cs = this.ColorSpace as PdfIndexedColorSpace;
                // The bound is the space's ColorCount, for example 0..255 for 256 entries.
                if (value < 0 || value >= cs.ColorCount)
                {
                    throw new ArgumentOutOfRangeException("ColorIndex", "ColorIndex cannot be less than 0 or greater than number of colors defined in the colorspace.");
                }
                m_index = value;
            }
        }


        /// <summary>
        /// Determines whether two will return the same graphics on page.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if the underlaying objects are the same, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            PdfIndexedColor color = obj as PdfIndexedColor;
            if (color == null)
            {
                return false;
            }
            // An index means something only in its own palette, so the spaces must be equal.
            if (!color.ColorSpace.Equals(this.ColorSpace)) { return false; }
            return color.ColorIndex == m_index;
        }

        /// <summary>
        /// Gets the hash code for current object.
        /// </summary>
        /// <returns>Hash code that represents returning value from GetHashCode() method.</returns>
        public override int GetHashCode()
        {
            return m_index.GetHashCode();
        }

        /// <summary>
        /// Creates a copy of the current color.
        /// </summary>
        /// <returns>A copy of the current color.</returns>
        public override PdfColor Copy()
        {
            // The copy shares the colour space and copies only the index.
            return new PdfIndexedColor(this.ColorSpace as PdfIndexedColorSpace) { ColorIndex = this.ColorIndex };
        }

        internal override int GetComponents(double[] components, int offset)
        {
            // The index is written as the single component, as a double.
            components[offset] = m_index;
            return 1;
        }
    }
}
