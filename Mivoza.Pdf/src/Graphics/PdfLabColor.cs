using System;
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a CIE 1976 L* a* b* color arguments.
    /// </summary>
    public class PdfLabColor : PdfColor
    {
        private double m_L;
        private double m_A;
        private double m_B;

        /// <summary>
        /// Creates new PdfLabColor.
        /// </summary>
        /// <param name="colorSpace">The color space.</param>
        public PdfLabColor(PdfLabColorSpace colorSpace) : base(colorSpace)
        {

        }

        /// <summary>
        /// Gets or sets the luminance.
        /// </summary>
        public double L
        {
            get
            {
                return m_L;
            }
            set
            {
                // L* is limited to 0..100 whatever the space's Range.
                if (value < 0 || value > 100)
                {
                    throw new ArgumentOutOfRangeException("L", "L cannot be less than 0 or greater than 100");
                }
                m_L = value;
            }
        }

        /// <summary>
        /// Gets or sets the a* color component.
        /// </summary>
        public double A
        {
            get
            {
                return m_A;
            }
            set
            {
                PdfLabColorSpace label = this.ColorSpace as PdfLabColorSpace;
                // Range holds [amin, amax, bmin, bmax]; when Range is null, a* is not checked.
                if (label.Range != null)
                {
                    if (value < label.Range[0] || value > label.Range[1])
                    {
                        throw new ArgumentOutOfRangeException("A", "A cannot be outside the Lab colorspace range.");
                    }
                }
                m_A = value;
            }
        }

        /// <summary>
        /// Gets or sets the b* color component.
        /// </summary>
        public double B
        {
            get
            {
                return m_B;
            }
            set
            {
                PdfLabColorSpace label = this.ColorSpace as PdfLabColorSpace;
                if (label.Range != null)
                {
                    // b* is checked against items 2 and 3 of Range.
                    if (value < label.Range[2] || value > label.Range[3])
                    {
                        throw new ArgumentOutOfRangeException("B", "B cannot be outside the Lab colorspace range.");
                    }
                }
                m_B = value;
            }
        }

        /// <summary>
        /// Determines whether two will return the same graphics on page.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if the underlaying objects are the same, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            PdfLabColor color = obj as PdfLabColor;
            if (color == null)
            {
                return false;
            }
            if (!this.ColorSpace.Equals(color.ColorSpace)) { return false; }
            if (color.L != m_L) { return false; }
            if (color.A != m_A) { return false; }
            if (color.B != m_B) { return false; }
            return true;
        }

        /// <summary>
        /// Gets the hash code for current object.
        /// </summary>
        /// <returns>Hash code that represents returning value from GetHashCode() method.</returns>
        public override int GetHashCode()
        {
            // Weights keep components apart for the hash, for example (50, 1, 2) gives 5012.
            double d = m_L * 100 + m_A * 10 + m_B;
            return d.GetHashCode();
        }

        /// <summary>
        /// Creates a copy of the current color.
        /// </summary>
        /// <returns>A copy of the current color.</returns>
        public override PdfColor Copy()
        {
            // The copy goes through the setters, so it throws if the values fall outside the
            // space's current Range.
            return new PdfLabColor(this.ColorSpace as PdfLabColorSpace) { L = m_L, A = m_A, B = m_B };
        }

        internal override int GetComponents(double[] components, int offset)
        {
            components[offset] = m_L;
            components[offset + 1] = m_A;
            components[offset + 2] = m_B;
            // Lab always writes three components: L*, a*, b*.
            return 3;
        }
    }
}
