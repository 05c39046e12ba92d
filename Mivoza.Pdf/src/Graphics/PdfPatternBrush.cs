using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents pattern brush that uses a pattern color.
    /// </summary>
    public class PdfPatternBrush : PdfBrush
    {
        private PdfColor m_UncoloredPaintColor;

        /// <summary>
        /// Initializes a new instance of the PdfPatternBrush class by using the specified pattern color.
        /// </summary>
        /// <param name="color"></param>
        public PdfPatternBrush(PdfPatternColor color)
            : base(color)
        {
        }

        /// <summary>
        /// Gets or sets the brush color.
        /// </summary>
        public override PdfColor Color
        {
            get
            {
                return this.color;
            }
            set
            {
                // A pattern brush must always hold a pattern color, so null and other color kinds
                // are rejected.
                if (value == null)
                {
                    throw new ArgumentNullException("Color", "Pattern color cannot be null.");
                }
                if (!(value is PdfPatternColor))
                {
                    throw new ArgumentException("Only a pattern color can be used with a pattern brush.");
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
                // Null is accepted and clears the paint color; only pattern colors are refused,
                // because an uncolored pattern needs a plain color.
                if (value is PdfPatternColor)
                {
                    throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
                }
                this.m_UncoloredPaintColor = value;
            }
        }
    }
}
