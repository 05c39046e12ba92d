using System;


using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Class representing calibrated RGB color.
    /// </summary>
    public class PdfCalRgbColor : PdfColor
    {
        private double red;
        private double green;
        private double blue;

        /// <summary>
        /// Create a new PdfCalRgbColor object.
        /// </summary>
        /// <param name="colorSpace">Color space.</param>
        public PdfCalRgbColor(PdfCalRgbColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        /// <summary>
        ///Gets or sets the red.
        /// </summary>
        /// <value>The red.</value>
        public double Red
        {
            get
            {
                return this.red;
            }
            set
            {
                // Each channel must be between 0 and 1 inclusive. An out-of-range value throws,
                // and the stored value stays as it was.
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException("Red", "Red cannot be less than 0 or greater than 1");
                this.red = value;
            }
        }

        /// <summary>
        /// Gets or sets the green.
        /// </summary>
        /// <value>The green.</value>
        public double Green
        {
            get
            {
                return this.green;
            }
            set
            {
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException("Green", "Green cannot be less than 0 or greater than 1");
                this.green = value;
            }
        }

        /// <summary>
        /// Gets or sets the blue.
        /// </summary>
        /// <value>The blue.</value>
        public double Blue
        {
            get
            {
                return this.blue;
            }
            set
            {
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException("Blue", "Blue cannot be less than 0 or greater than 1");
                this.blue = value;
            }
        }


        /// <summary>
        /// Determine whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">Object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PdfCalRgbColor rgb = obj as PdfCalRgbColor;
            if (rgb == null)
                return false;
            // Equal channels in different color spaces do not count as equal.
            if (!this.ColorSpace.Equals(rgb.ColorSpace))
                return false;
            if (rgb.Red == this.Red && rgb.Green == this.Green && rgb.Blue == this.Blue) return true;
            return false;
        }

        /// <summary>
        /// Get the hash code for this instance.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // The channels are mixed with weights 100, 10 and 1. Equal colors always give equal
            // hashes, although different colors can collide.
            return ((this.red * 100) + (this.green * 10) + this.blue).GetHashCode();
        }

        /// <summary>
        /// Create a new PdfCalRgbColor object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new PdfCalRgbColor object that is a copy of the current instance.</returns>
        public override PdfColor Copy()
        {
            // The copy shares the same color space object; the channel values are copied through
            // the checked setters.
            return new PdfCalRgbColor(this.ColorSpace as PdfCalRgbColorSpace) { Red = this.Red, Green = this.Green, Blue = this.Blue };
        }

        internal override int GetComponents(double[] deviceContext, int offset)
        {
            deviceContext[offset] = this.red;
            deviceContext[offset + 1] = this.green;
            deviceContext[offset + 2] = this.blue;
            // Writes three components in red, green, blue order and returns 3, so callers move the
            // offset forward by three.
            return 3;
        }
    }
}
