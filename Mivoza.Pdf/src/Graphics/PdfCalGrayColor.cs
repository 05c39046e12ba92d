using System;


namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Class representing calibrated gray color.
    /// </summary>
    public class PdfCalGrayColor : PdfColor
    {
        private double gray;

        /// <summary>
        /// Create new PdfCalGrayColor object.
        /// </summary>
        /// <param name="colorSpace">Color space.</param>
        public PdfCalGrayColor(PdfCalGrayColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets or sets the gray.
        /// </summary>
        /// <value>The gray.</value>
        public double Gray
        {
            get
            {
                return this.gray;
            }
            set
            {
                // Gray must be between 0 and 1 inclusive. An out-of-range value throws, and the
                // stored value stays as it was.
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException("Gray", "Gray cannot be less than 0 or greater than 1");
                this.gray = value;
            }
        }

        /// <summary>
        /// Determine whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfCalGrayColor gray = obj as PdfCalGrayColor;
            if (gray == null)
                return false;
            // Equal gray values in different color spaces do not count as equal.
            if (!this.ColorSpace.Equals(gray.ColorSpace))
                return false;
            return gray.Gray == this.Gray;
        }

        /// <summary>
        /// Get the hash code for this instance.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Only the gray value is hashed. This stays consistent with Equals, which also
            // requires equal gray values.
            return gray.GetHashCode();
        }

        /// <summary>
        /// Create a new PdfCalGrayColor object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new PdfCalGrayColor that is a copy of the current instance.</returns>
        public override PdfColor Copy()
        {
            // Setting the value through Gray re-applies the range check, which cannot fail here
            // because the source value is already in range.
            return new PdfCalGrayColor(this.ColorSpace as PdfCalGrayColorSpace) { Gray = this.Gray };
        }

        /// <summary>
        /// Convert this color to its array representation.
        /// </summary>
        /// <param name="deviceContext">Array that will contains this color values.</param>
        /// <param name="offset">Offset at which values will be places in an array.</param>
        /// <returns>The number of value contained in this color.</returns>
        internal override int GetComponents(double[] deviceContext, int offset)
        {
            // Writes one component and returns 1, so callers move the offset forward by one.
            deviceContext[offset] = this.gray;
            return 1;
        }
    }
}
