/*
 * Represents a color in a pattern color space. Such a color has no numeric components and is
 * identified only by its color space, which drives equality, copying and component output.
 */
namespace Mivoza.Pdf.Graphics {
    public class PdfPatternColor : PdfColor {
        public PdfPatternColor(PdfPatternColorSpace colorSpace) : base(colorSpace) {
        }

        public override bool Equals(object obj) {
            PdfPatternColor other = obj as PdfPatternColor;
            if (other == null) {
                return false;
            }

            // Two pattern colors are equal exactly when their color spaces compare equal with this
            // operator.
            if (ColorSpace != other.ColorSpace) {
                return false;
            }

            return true;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Writes nothing into values and returns 0.
        /// </summary>
        internal override int GetComponents(double[] values, int index) {
            return 0;
        }

        public override PdfColor Copy() {
            // Shares the same color space rather than cloning it.
            return new PdfPatternColor(ColorSpace as PdfPatternColorSpace);
        }
    }
}
