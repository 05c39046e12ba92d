namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a width and height.
    /// </summary>
    public class PdfSize
    {
        private double width;
        private double height;

        /// <summary>
        /// Initializes a new instance of the PdfSize class with width = 0 and height = 0.
        /// </summary>
        public PdfSize()
        {
            width = 0;
            height = 0;
        }

        /// <summary>
        /// Initializes a new instance of the PdfSize class with the specified width and height.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public PdfSize(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Gets or sets the Width of the PdfSize.
        /// </summary>
        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                width = value;
            }
        }

        /// <summary>
        /// Gets or sets the Height of the PdfSize.
        /// </summary>
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                height = value;
            }
        }

        /// <summary>
        /// Returns a string that represents the width and the height of the PdfSize.
        /// </summary>
        /// <returns>The string representation of the PdfSize.</returns>
        public override string ToString()
        {
            // Unlike PdfPoint, this uses the current culture, so the decimal separator can be a
            // comma.
            return string.Format("[{0:0.########}, {1:0.########}]", width, height);
        }
    }
}
