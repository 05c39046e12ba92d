using System;
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a DeviceGray color.
    /// </summary>
    public class PdfGrayColor : PdfColor
    {
        private double m_g;

        /// <summary>
        /// Creates new PdfGrayColor with default value 0.
        /// </summary>
        public PdfGrayColor() : base(new PdfGrayColorSpace())
        {
            // The constructor chain sets the field directly, so the 0..1 check in G is not applied
            // here or by the G-value constructor.
            m_g = 0;
        }

        /// <summary>
        /// Creates new PdfGrayColor with specified G value.
        /// </summary>
        /// <param name="g">G in range 0.0 to 1.0</param>
        public PdfGrayColor(double g) : this()
        {
            m_g = g;
        }

        /// <summary>
        /// Gets or sets the G value.
        /// </summary>
        public double G
        {
            get
            {
                return m_g;
            }
            set
            {
                // Out-of-range values throw instead of being clamped; ConvertToRgb clamps values
                // that arrive another way.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("G", "G cannot be less than 0 or greater than 1");
                }
                m_g = value;
            }
        }

        /// <summary>
        /// Determines whether two will return the same graphics on page.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if the underlaying objects are the same, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            PdfGrayColor g = obj as PdfGrayColor;
            if (g == null)
            {
                return false;
            }
            // Exact double equality, so values that differ only by rounding compare unequal.
            return g.m_g == this.m_g;
        }

        /// <summary>
        /// Gets the hash code for current object.
        /// </summary>
        /// <returns>Hash code that represents returning value from GetHashCode() method.</returns>
        public override int GetHashCode()
        {
            // Equal values give equal hashes, which matches Equals.
            return m_g.GetHashCode();
        }

        /// <summary>
        /// Creates a copy of the current color.
        /// </summary>
        /// <returns>A copy of the current color.</returns>
        public override PdfColor Copy()
        {
            return new PdfGrayColor(m_g);
        }

        internal override int GetComponents(double[] components, int offset)
        {
            // Gray writes one component and reports 1 so the caller can advance its offset.
            components[offset] = m_g;
            return 1;
        }
    }
}
