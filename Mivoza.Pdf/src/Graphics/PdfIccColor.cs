using System;
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an ICC based color.
    /// </summary>
    public class PdfIccColor : PdfColor
    {
        private double[] m_colorComponents;

        /// <summary>
        /// Creates new PdfIccColor.
        /// </summary>
        /// <param name="colorSpace">The color space.</param>
        public PdfIccColor(PdfIccColorSpace colorSpace) : base(colorSpace)
        {
            if (colorSpace == null)
            {
                throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");
            }
        }

        /// <summary>
        /// Gets or sets the color components.
        /// </summary>
        public double[] ColorComponents
        {
            get
            {
                return m_colorComponents;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorComponents", "ColorComponents cannot be null.");
                }
                PdfIccColorSpace icsp = this.ColorSpace as PdfIccColorSpace;
                // The length must match /N of the space, for example 3 for an RGB-profile space.
                if (value.Length != icsp.ColorComponents)
                {
                    throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents length must be equal to number of color components defined on the ICC colorspace.");
                }
                // The array is stored by reference, so later edits by the caller change this
                // colour.
                m_colorComponents = value;
            }
        }

        /// <summary>
        /// Determines whether two will return the same graphics on page.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if the underlaying objects are the same, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            PdfIccColor color = obj as PdfIccColor;

            if (color == null)
            {
                return false;
            }

            // Colour spaces must match before components are compared, because the same numbers
            // mean different colours in different spaces.
            if (!this.ColorSpace.Equals(color.ColorSpace)) { return false; }

            if (m_colorComponents.Length != color.ColorComponents.Length) { return false; }

            bool eq = true;
            for (int i = 0; i < m_colorComponents.Length; i++)
            {
                if (m_colorComponents[i] != color.ColorComponents[i])
                {
                    eq = false;
                    break;
                }
            }
            return eq;
        }

        /// <summary>
        /// Gets the hash code for current object.
        /// </summary>
        /// <returns>Hash code that represents returning value from GetHashCode() method.</returns>
        public override int GetHashCode()
        {
            // Each component is weighted by a power of ten, for example (0.1, 0.2, 0.3) gives 0.1
            // + 2 + 30 = 32.1.
            int m = 1;
            double d = 0;
            for (int i = 0; i < m_colorComponents.Length; i++)
            {
                d += m_colorComponents[i] * m;
                m *= 10;
            }
            return d.GetHashCode();
        }

        internal override int GetComponents(double[] components, int offset)
        {
            int len = m_colorComponents.Length;
            // Copies all stored components and returns the count so the caller can advance its
            // offset.
            Array.Copy(m_colorComponents, 0, components, offset, len);
            return len;
        }

        /// <summary>
        /// Creates a copy of the current color.
        /// </summary>
        /// <returns>A copy of the current color.</returns>
        public override PdfColor Copy()
        {
            PdfIccColor col = new PdfIccColor(this.ColorSpace as PdfIccColorSpace);
            // A fresh array is made so the copy does not share storage with this colour.
            col.ColorComponents = new double[m_colorComponents.Length];
            Array.Copy(m_colorComponents, col.ColorComponents, m_colorComponents.Length);
            return col;
        }
    }
}
