using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents pattern pen (stroke) and is used to draw.
    /// </summary>
    public class PdfPatternPen : PdfPen
    {
        private PdfColor m_UncoloredPaintColor;

        /// <summary>
        /// Initializes a new instance of the PdfPatternPen class with the specified pattern color and width.
        /// </summary>
        /// <param name="color">The color used to draw.</param>
        /// <param name="width">The creation width.</param>
        public PdfPatternPen(PdfPatternColor color, double width)
            : base(color, width)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfPatternPen class with the specified PdfPen.
        /// </summary>
        /// <param name="pen">An initialized PdfPatternPen to copy from.</param>
        public PdfPatternPen(PdfPatternPen pen)
            : base(pen)
        {
            this.m_UncoloredPaintColor = pen.UncoloredPatternPaintColor;
        }

        /// <summary>
        /// Gets or sets the color used to draw.
        /// </summary>
        public override PdfColor Color
        {
            get
            {
                return this.color;
            }
            set
            {
                // Null is rejected here, unlike the base pen, which accepts a null color.
                if (value == null)
                {
                    throw new ArgumentNullException("Color", "Pattern color cannot be null.");
                }
                if (!(value is PdfPatternColor))
                {
                    throw new ArgumentException("Only a pattern color can be used with a pattern pen.");
                }
                this.color = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the uncolored pattern.
        /// </summary>
        public PdfColor UncoloredPatternPaintColor
        {
            get
            {
                return this.m_UncoloredPaintColor;
            }
            set
            {
                // Null clears the paint color; a pattern color is refused because an uncolored
                // pattern is painted with a plain color.
                if (value is PdfPatternColor)
                {
                    throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
                }
                this.m_UncoloredPaintColor = value;
            }
        }
    }
}
