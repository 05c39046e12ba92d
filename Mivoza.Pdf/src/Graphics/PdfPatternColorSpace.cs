/*
 * Defines the Pattern color space, which holds a PdfPattern and selects the SCN and scn operators.
 * Every color it creates is a PdfPatternColor bound to it.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics {
    public class PdfPatternColorSpace : PdfColorSpace {
        private PdfPattern pattern;

        public PdfPatternColorSpace(PdfPattern pattern) : base(new PdfCosArray()) {
            this.pattern = pattern;
            type = PdfColorSpaceType.Pattern;
            strokeOperator = "SCN";
            fillOperator = "scn";
            // Builds the array as [/Pattern /DeviceRGB], in that order, on a fresh empty array.
            FormatBookmark.Add(PdfNames.Pattern);
            FormatBookmark.Add(PdfNames.DeviceRGB);
        }

        /// <summary>
        /// Wraps an existing array and leaves pattern null.
        /// </summary>
        internal PdfPatternColorSpace(PdfCosArray array) : base(array) {
            type = PdfColorSpaceType.Pattern;
            strokeOperator = "SCN";
            fillOperator = "scn";
        }

        internal PdfCosArray FormatBookmark {
            get {
                // Yields null when ViewAssistant is not a PdfCosArray.
                return ViewAssistant as PdfCosArray;
            }
        }

        public PdfPattern Pattern {
            get {
                return pattern;
            }
        }

        internal override PdfColor CreateColor(double[] values) {
            // The values are ignored.
            return new PdfPatternColor(this);
        }
    }
}
