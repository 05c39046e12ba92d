/*
 * Holds a single tint for a separation color space and writes it out as the one color component.
 * Two colors are equal only when they have the same ColorSpace and an equal tint.
 */
namespace Mivoza.Pdf.Graphics
{
    public class PdfSeparationColor : PdfColor
    {

        /// <summary>
        /// Stays at 1 until Tint is set.
        /// </summary>
        private double tint = 1;

        public PdfSeparationColor(PdfSeparationColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        public double Tint
        {
            get
            {
                return tint;
            }
            set
            {
                tint = value;

                // Out-of-range values are clamped, so 1.4 is stored as 1 and -0.2 as 0.
                if (tint < 0)
                    tint = 0;

                if (tint > 1)
                    tint = 1;
            }
        }

        public override bool Equals(object obj)
        {
            PdfSeparationColor color = obj as PdfSeparationColor;

            if (color == null)
            {
                return false;
            }

            if (this.ColorSpace != color.ColorSpace)
            {
                return false;
            }

            return (color.Tint == this.Tint);
        }

        public override int GetHashCode()
        {
            return tint.GetHashCode();
        }

        internal override int GetComponents(double[] colorComponents, int startIndex)
        {
            colorComponents[startIndex] = tint;
            return 1;
        }

        public override PdfColor Copy()
        {
            // The copy shares this color's space object and duplicates only the tint.
            return new PdfSeparationColor(ColorSpace as PdfSeparationColorSpace) { Tint = Tint };
        }



    }
}
