/*
 * Supplies a fixed set of spot inks as ready-made separation colours, one static property per ink.
 * Each getter builds a new exponential tint transform whose C1 array gives the four-component CMYK
 * alternate. It puts that transform, with the ink's colorant name, on a new separation colour
 * space and passes that space to the private constructor. No state is shared between properties or
 * between reads, so they may be called in any order and any number of times.
 */
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics {
    /// <summary>
    /// Each property builds a new colour, function and colour space on every read, so callers may
    /// change the result without affecting later reads. Two reads of the same property are separate
    /// objects.
    /// </summary>
    public class PdfPantoneColor : PdfSeparationColor {
        /// <summary>
        /// Private, so callers cannot pair an arbitrary separation space with this type; every
        /// instance comes from one of the static properties, each of which supplies a space it has
        /// just built.
        /// </summary>
        private PdfPantoneColor(PdfSeparationColorSpace colorSpace) : base(colorSpace) {
        }

        /// <summary>
        /// The property name repeats the number inside the colorant string; when adding an ink,
        /// keep the two in step, since the string, not the property name, is what the separation
        /// space carries.
        /// </summary>
        public static PdfPantoneColor PANTONE802 {
            get {
                // The same pattern repeats for every ink: an exponential function whose C1 holds
                // the CMYK tint at full ink coverage, attached as the tint transform of a
                // separation space named by the colorant string.
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // C1 is ordered cyan, magenta, yellow, black, each in 0..1. The odd decimals are
                // single-precision values widened to double, so 0.3499999940395355 stands for 0.35
                // and 0.6000000238418579 for 0.6.
                function.C1 = new double[] { 0.3499999940395355d, 0d, 0.6000000238418579d, 0d };
                // The colorant string is the separation name written into the PDF and must match
                // the ink name on the press exactly, including the trailing " C".
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 802 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE803 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // Only yellow is set, at 0.7, so the full-tint alternate uses a single channel.
                function.C1 = new double[] { 0d, 0d, 0.699999988079071d, 0d };
                // The colour space is created inline and no other reference to it is kept, so the
                // returned colour is its only holder.
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 803 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE804 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0d, 0.20000000298023224d, 0.3499999940395355d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 804 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE805 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // 0.25 is exact in both single and double precision, which is why it appears
                // without the long tail that 0.4 carries here; 0.5, 0.75 and 1 elsewhere in the
                // set are exact for the same reason.
                function.C1 = new double[] { 0d, 0.4000000059604645d, 0.25d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 805 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE806 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // A lone non-zero component gives a single-channel alternate; here only magenta at
                // 0.5 is used, so a tint of 1 shows as 50% magenta.
                function.C1 = new double[] { 0d, 0.5d, 0d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 806 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE807 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0.15000000596046448d, 0.75d, 0d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 807 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE808 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // Code that compares these entries with a literal such as 0.8 needs a tolerance,
                // because 0.800000011920929 and 0.8 are different doubles and an exact equality
                // test returns false.
                function.C1 = new double[] { 0.800000011920929d, 0d, 0.4000000059604645d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 808 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE809 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // Yellow is at 1, the top of the 0..1 range; no other entry in the set reaches
                // full strength.
                function.C1 = new double[] { 0.10000000149011612d, 0d, 1d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 809 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE810 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0d, 0.10000000149011612d, 0.3499999940395355d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 810 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE811 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0d, 0.25d, 0.25d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 811 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE812 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0d, 0.5d, 0.15000000596046448d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 812 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE813 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0d, 0.699999988079071d, 0d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 813 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE814 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0.550000011920929d, 0.6000000238418579d, 0d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 814 C", TintTransform = function });
            }
        }

        /// <summary>
        /// The 871 to 877 inks carry a black component as well as colour, unlike the 802 to 814
        /// group, whose fourth entry is always 0.
        /// </summary>
        public static PdfPantoneColor PANTONE871 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0.20000000298023224d, 0.25d, 0.6000000238418579d, 0.25d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 871 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE872 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0.20000000298023224d, 0.30000001192092896d, 0.699999988079071d, 0.15000000596046448d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 872 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE873 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0.30000001192092896d, 0.30000001192092896d, 0.6000000238418579d, 0.10000000149011612d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 873 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE874 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // Cyan stays at 0 while black is 0.3, the largest black in the 871 to 877 run
                // apart from PANTONE877 at 0.4.
                function.C1 = new double[] { 0d, 0.20000000298023224d, 0.5d, 0.30000001192092896d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 874 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE875 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // The fourth entry is 0 for this ink and for PANTONE876, so within 871 to 877
                // black is set only for 871 to 874 and for 877.
                function.C1 = new double[] { 0.30000001192092896d, 0.4000000059604645d, 0.699999988079071d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 875 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE876 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // Yellow at 0.85 is the strongest colour entry in the 871 to 877 run, whose
                // yellows otherwise range from 0 up to 0.7.
                function.C1 = new double[] { 0.30000001192092896d, 0.5d, 0.8500000238418579d, 0d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 876 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE877 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // Only black is set, so this ink shows as a 40% grey in the alternate space.
                function.C1 = new double[] { 0d, 0d, 0d, 0.4000000059604645d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 877 C", TintTransform = function });
            }
        }

        /// <summary>
        /// The four-digit inks follow the same layout; their C1 arrays all carry a non-zero black
        /// component as well.
        /// </summary>
        public static PdfPantoneColor PANTONE8003 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0.30000001192092896d, 0.25d, 0.4000000059604645d, 0.20000000298023224d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 8003 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE8021 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0d, 0.20000000298023224d, 0.30000001192092896d, 0.25d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 8021 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE8062 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // 0.05000000074505806 is the single-precision 0.05, the smallest non-zero entry in
                // the set, and it appears again in PANTONE8100.
                function.C1 = new double[] { 0.05000000074505806d, 0.3499999940395355d, 0.15000000596046448d, 0.25d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 8062 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE8100 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // All four entries stay at or below 0.2, the lowest peak value of any ink here.
                function.C1 = new double[] { 0.10000000149011612d, 0.15000000596046448d, 0.05000000074505806d, 0.20000000298023224d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 8100 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE8201 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // Cyan and black only, both 0.25, so no magenta or yellow enters the alternate.
                function.C1 = new double[] { 0.25d, 0d, 0d, 0.25d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 8201 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE8281 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                function.C1 = new double[] { 0.3499999940395355d, 0d, 0.20000000298023224d, 0.25d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 8281 C", TintTransform = function });
            }
        }

        public static PdfPantoneColor PANTONE8321 {
            get {
                PdfExponentialFunction function = new PdfExponentialFunction(true);
                // Same shape as PANTONE8281 but with lower cyan (0.2 against 0.35) and higher
                // yellow (0.3 against 0.2). Black is 0.25, the value five of the seven four-digit
                // inks use; the other two use 0.2.
                function.C1 = new double[] { 0.20000000298023224d, 0d, 0.30000001192092896d, 0.25d };
                return new PdfPantoneColor(new PdfSeparationColorSpace() { Colorant = "PANTONE 8321 C", TintTransform = function });
            }
        }
    }
}
