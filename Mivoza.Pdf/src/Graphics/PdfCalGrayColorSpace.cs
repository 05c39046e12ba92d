/*
 * Wraps a PDF array whose element 0 is the CalGray name and element 1 is a dictionary, and exposes
 * that dictionary's WhitePoint, BlackPoint and Gamma entries as properties. Each property reads
 * and writes through Uncheck[1], so the two-element layout must be in place before any property is
 * used. Conversions to RGB or to a single gray value ignore those entries: they round the
 * component to an index from 0 to 255 and read a fixed 256-entry lookup table. CreateColor builds
 * a PdfCalGrayColor bound to this space from the first value of a component array.
 */
using System;
using System.ComponentModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Class representing calibrated gray color space.
    /// </summary>
    public class PdfCalGrayColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Wraps an array that already exists and adds nothing to it, so the properties depend on
        /// that array already holding a dictionary at index 1.
        /// </summary>
        internal PdfCalGrayColorSpace(PdfCosArray cosObject)
            : base(cosObject)
        {
            this.type = PdfColorSpaceType.CalGray;
        }

        /// <summary>
        /// Create a new PdfCalGrayColorSpace object.
        /// </summary>
        public PdfCalGrayColorSpace() : base(new PdfCosArray())
        {
            // The name must go in before the dictionary, because the properties look up the
            // dictionary by index 1.
            this.Uncheck.Add(PdfNames.CalGray);
            this.Uncheck.Add(new PdfCosDictionary());
            // Setting WhitePoint only works after the dictionary above has been added, since the
            // setter writes into Uncheck[1].
            this.WhitePoint = new double[] { 0.9505, 1, 1.0890 };
            // Writes the entry explicitly, even though the Gamma getter already falls back to 1
            // when it is absent.
            this.Gamma = 1;
            this.type = PdfColorSpaceType.CalGray;
        }

        /// <summary>
        /// The table has 256 entries, indexed by the rounded component times 255. Bits 16–23, 8–15
        /// and 0–7 of each entry supply the three output bytes.
        /// </summary>
        private static uint[] grayvec = new uint[]
{
4278190080u, 4279045389u, 4279637526u, 4280032284u, 4280427042u, 4280690214u, 4280953386u, 4281216558u,
4281479730u, 4281677109u, 4281874488u, 4282071867u, 4282203453u, 4282400832u, 4282532418u, 4282729797u,
4282861383u, 4282992969u, 4283124555u, 4283256141u, 4283387727u, 4283519313u, 4283650899u, 4283782485u,
4283848278u, 4283979864u, 4284111450u, 4284243036u, 4284308829u, 4284440415u, 4284506208u, 4284637794u,
4284703587u, 4284835173u, 4284900966u, 4285032552u, 4285098345u, 4285164138u, 4285295724u, 4285361517u,
4285427310u, 4285558896u, 4285624689u, 4285690482u, 4285756275u, 4285887861u, 4285953654u, 4286019447u,
4286085240u, 4286151033u, 4286216826u, 4286348412u, 4286414205u, 4286479998u, 4286545791u, 4286611584u,
4286677377u, 4286743170u, 4286808963u, 4286874756u, 4286940549u, 4287006342u, 4287072135u, 4287137928u,
4287203721u, 4287269514u, 4287335307u, 4287401100u, 4287466893u, 4287532686u, 4287598479u, 4287664272u,
4287730065u, 4287795858u, 4287861651u, 4287927444u, 4287927444u, 4287993237u, 4288059030u, 4288124823u,
4288190616u, 4288256409u, 4288322202u, 4288387995u, 4288387995u, 4288453788u, 4288519581u, 4288585374u,
4288651167u, 4288651167u, 4288716960u, 4288782753u, 4288848546u, 4288914339u, 4288914339u, 4288980132u,
4289045925u, 4289111718u, 4289177511u, 4289177511u, 4289243304u, 4289309097u, 4289374890u, 4289374890u,
4289440683u, 4289506476u, 4289572269u, 4289572269u, 4289638062u, 4289703855u, 4289703855u, 4289769648u,
4289835441u, 4289901234u, 4289901234u, 4289967027u, 4290032820u, 4290032820u, 4290098613u, 4290164406u,
4290164406u, 4290230199u, 4290295992u, 4290361785u, 4290361785u, 4290427578u, 4290493371u, 4290493371u,
4290559164u, 4290624957u, 4290624957u, 4290690750u, 4290690750u, 4290756543u, 4290822336u, 4290822336u,
4290888129u, 4290953922u, 4290953922u, 4291019715u, 4291085508u, 4291085508u, 4291151301u, 4291151301u,
4291217094u, 4291282887u, 4291282887u, 4291348680u, 4291348680u, 4291414473u, 4291480266u, 4291480266u,
4291546059u, 4291546059u, 4291611852u, 4291677645u, 4291677645u, 4291743438u, 4291743438u, 4291809231u,
4291875024u, 4291875024u, 4291940817u, 4291940817u, 4292006610u, 4292006610u, 4292072403u, 4292138196u,
4292138196u, 4292203989u, 4292203989u, 4292269782u, 4292269782u, 4292335575u, 4292335575u, 4292401368u,
4292401368u, 4292467161u, 4292532954u, 4292532954u, 4292598747u, 4292598747u, 4292664540u, 4292664540u,
4292730333u, 4292730333u, 4292796126u, 4292796126u, 4292861919u, 4292861919u, 4292927712u, 4292927712u,
4292993505u, 4293059298u, 4293059298u, 4293125091u, 4293125091u, 4293190884u, 4293190884u, 4293256677u,
4293256677u, 4293322470u, 4293322470u, 4293388263u, 4293388263u, 4293454056u, 4293454056u, 4293519849u,
4293519849u, 4293585642u, 4293585642u, 4293651435u, 4293651435u, 4293717228u, 4293717228u, 4293783021u,
4293783021u, 4293848814u, 4293848814u, 4293848814u, 4293914607u, 4293914607u, 4293980400u, 4293980400u,
4294046193u, 4294046193u, 4294111986u, 4294111986u, 4294177779u, 4294177779u, 4294243572u, 4294243572u,
4294309365u, 4294309365u, 4294375158u, 4294375158u, 4294375158u, 4294440951u, 4294440951u, 4294506744u,
4294506744u, 4294572537u, 4294572537u, 4294638330u, 4294638330u, 4294704123u, 4294704123u, 4294704123u,
4294769916u, 4294769916u, 4294835709u, 4294835709u, 4294901502u, 4294901502u, 4294967295u, 4294967295u
};

        internal PdfCosArray Uncheck
        {
            get
            {
                // The `as` cast yields null if the wrapped object is not an array; every property
                // below indexes the result directly.
                return this.ViewAssistant as PdfCosArray;
            }
        }

        /// <summary>
        /// Gets or sets the white point.
        /// </summary>
        /// <value>The white point.</value>
        public double[] WhitePoint
        {
            get
            {
                double[] whitePoint = null;
                // A missing WhitePoint entry, or one that is not an array, makes the getter return
                // null rather than throw.
                PdfCosArray cosArrayTmp = (this.Uncheck[1] as PdfCosDictionary)[PdfNames.WhitePoint] as PdfCosArray;
                if (cosArrayTmp != null)
                    whitePoint = cosArrayTmp.ToDoubleArray();

                return whitePoint;
            }
            set
            {
                // Null and wrong-length arrays are rejected with the same exception, so WhitePoint
                // can never be cleared through this setter.
                if (value == null || value.Length != 3)
                    throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
                (this.Uncheck[1] as PdfCosDictionary)[PdfNames.WhitePoint] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets the black point.
        /// </summary>
        /// <value>The black point.</value>
        public double[] BlackPoint
        {
            get
            {
                double[] blackPoint = null;
                PdfCosArray cosArrayTmp = (this.Uncheck[1] as PdfCosDictionary)[PdfNames.BlackPoint] as PdfCosArray;
                if (cosArrayTmp != null)
                    blackPoint = cosArrayTmp.ToDoubleArray();

                return blackPoint;
            }
            set
            {

                // Unlike WhitePoint, null is accepted here and only non-null arrays are
                // length-checked.
                if (value != null)
                {
                    if (value.Length != 3)
                        throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
                }
                // A null value is written through to the dictionary entry, while a non-null value
                // is wrapped in a new PdfCosArray.
                PdfCosDictionary dictOrig = this.Uncheck[1] as PdfCosDictionary;
                if (value != null)
                    dictOrig[PdfNames.BlackPoint] = new PdfCosArray(value);
                else
                    dictOrig[PdfNames.BlackPoint] = null;
            }
        }

        /// <summary>
        /// Gets or sets the gamma.
        /// </summary>
        /// <value>The gamma.</value>
        public double Gamma
        {
            get
            {
                // The getter looks the entry up by the literal key "/Gamma" and returns 1 when it
                // is absent, while the setter uses PdfNames.Gamma.
                return (this.Uncheck[1] as PdfCosDictionary).GetKeyValueAsNumber("/Gamma", 1);
            }
            set
            {
                (this.Uncheck[1] as PdfCosDictionary)[PdfNames.Gamma] = new PdfCosNumber(value);
            }
        }


        /// <summary>
        /// Number of color components.
        /// </summary>
        public override int ColorComponentCount
        {
            // Matches PdfCalGrayColor.GetComponents, which writes exactly one value.
            get { return 1; }
        }

        internal override PdfColorSpaceType RemoveConfig
        {
            get
            {
                // Reports the plain gray type rather than the CalGray value stored in type by both
                // constructors.
                return PdfColorSpaceType.Gray;
            }
        }

        /// <summary>
        /// Convert color to RGB.
        /// </summary>
        /// <param name="color">Color to convert.</param>
        /// <param name="colorOffset">Color offset.</param>
        /// <param name="rgb">Array of RGB values.</param>
        /// <param name="rgbOffset">Values offset in the <paramref name="rgb"/> array.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // The component is rounded to the nearest step of 1/255. For example, 0.5 gives 128.0
            // and so index 128, and 0.998 gives 255.49 and so index 255. Because the cast
            // truncates toward zero, -0.001 gives 0.245 and so index 0.
            int index = (int)(color[colorOffset] * 255 + 0.5);
            // Out-of-range inputs are clamped rather than rejected: 1.2 gives index 306, which
            // becomes 255, and -0.1 gives -25, which becomes 0.
            if (index > 255) index = 255;
            if (index < 0) index = 0;
            // Writes three consecutive bytes starting at rgbOffset, so rgb needs room for
            // rgbOffset + 2.
            rgb[rgbOffset] = (byte)((grayvec[index] >> 16) & 0xFF);
            rgb[rgbOffset + 1] = (byte)((grayvec[index] >> 8) & 0xFF);
            rgb[rgbOffset + 2] = (byte)(grayvec[index] & 0xFF);
        }

        internal override void ResolveMemory(double[] deviceContext, int offset, double[] dc, int doffset)
        {
            // Uses the same rounding and clamping as ConvertToRgb, so both methods read the same
            // table entry for a given component.
            int index = (int)(deviceContext[offset] * 255 + 0.5);
            if (index > 255) index = 255;
            if (index < 0) index = 0;
            // Averages the three table bytes with integer division before scaling to 0–1. For
            // example, bytes 10, 10 and 11 sum to 31, which divides to 10 and yields 10/255.
            dc[doffset] = ((((grayvec[index] >> 16) & 0xFF) + ((grayvec[index] >> 8) & 0xFF) + (grayvec[index] & 0xFF)) / 3) / (double)255;
        }

        internal override PdfColor CreateColor(double[] deviceContext)
        {
            // Only deviceContext[0] is used. Unlike the conversions above, values outside 0–1 are
            // not clamped: the Gray setter throws ArgumentOutOfRangeException.
            return new PdfCalGrayColor(this) { Gray = deviceContext[0] };
        }
    }

}
