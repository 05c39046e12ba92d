using System;
using System.ComponentModel;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF ICCBased color space.
    /// </summary>
    public class PdfIccColorSpace : PdfColorSpace
    {
        private PdfColorSpace m_alternateColorSpace;

        /// <summary>
        /// Creates PdfIccColorSpace from existing COS array.
        /// </summary>
        /// <param name="array">COS array.</param>
        internal PdfIccColorSpace(PdfCosArray array) : base(array)
        {
            PdfCosStream stream = (array[1] as PdfCosStream);
            // An explicit /Alternate entry takes priority over deriving one from /N.
            PdfCosObject alternate = stream[PdfNames.Alternate];//check if alternate exists
            if (alternate != null)
            {
                //get alternate specified
                m_alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(alternate);
            }
            if (m_alternateColorSpace == null)
            {
                // Without an alternate, /N picks gray, RGB or CMYK; any other value leaves the
                // alternate null.
                int componetnsCount = stream.GetKeyValueAsInt("/N", 0);
                switch (componetnsCount)
                {
                    case 1:
                        {
                            m_alternateColorSpace = new PdfGrayColorSpace();
                            break;
                        }
                    case 3:
                        {
                            m_alternateColorSpace = new PdfRgbColorSpace();
                            break;
                        }
                    case 4:
                        {
                            m_alternateColorSpace = new PdfCmykColorSpace();
                            break;
                        }
                }
            }
            this.type = PdfColorSpaceType.IccBased;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";
        }

        /// <summary>
        /// Creates new PdfIccColorSpace with an RGB alternate colorspace and 3 color components.
        /// </summary>
        public PdfIccColorSpace()
            : base(new PdfCosArray())
        {
            this.Array.Add(new PdfCosName("/ICCBased"));
            PdfCosStream icc = new PdfCosStream();
            this.Array.Add(icc);
            // The alternate is set before /N, and both go into the new ICC stream's dictionary.
            this.AlternateColorSpace = new PdfRgbColorSpace();
            this.ColorComponents = 3;

            this.type = PdfColorSpaceType.IccBased;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";
        }

        internal PdfCosArray Array
        {
            get { return this.ViewAssistant as PdfCosArray; }
        }

        /// <summary>
        /// Gets or sets the ICC profile data.
        /// </summary>
        public byte[] IccProfile
        {
            get
            {
                return (this.Array[1] as PdfCosStream).Stream;
            }
            set
            {
                (this.Array[1] as PdfCosStream).Stream = value;
            }
        }

        /// <summary>
        /// Gets or sets the alternate colorspace. This value can be null.
        /// If the alternate colorspace is not specified the number of color components defined in ColorComponents are used to determine the alternate colorspace.
        /// </summary>
        public PdfColorSpace AlternateColorSpace
        {
            get
            {
                return m_alternateColorSpace;
            }
            set
            {
                PdfCosStream stream = (this.Array[1] as PdfCosStream);
                if (value == null)
                {
                    // Clearing sets the stream entry to null, which removes /Alternate from the
                    // written stream.
                    stream[PdfNames.Alternate] = null;
                }
                m_alternateColorSpace = value;
                if (m_alternateColorSpace != null)
                {
                    stream[PdfNames.Alternate] = m_alternateColorSpace.ViewAssistant;
                }

            }
        }

        /// <summary>
        /// Gets or sets number of the color components (1/3/4).
        /// </summary>
        public int ColorComponents
        {
            get
            {
                // A missing /N reads as 0.
                return (this.Array[1] as PdfCosStream).GetKeyValueAsInt("/N", 0);
            }
            set
            {
                // Only 1, 3 and 4 are accepted, the counts that map to gray, RGB and CMYK.
                switch (value)
                {
                    case 1:
                    case 3:
                    case 4:
                        {
                            (this.Array[1] as PdfCosStream)[PdfNames.N] = new PdfCosNumber(value);
                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents must be 1, 3 or 4.");
                        }
                }
            }
        }

        /// <summary>
        /// Gets or sets the range for ICC color components. If there is no such parameter, the range for ICC color components are [0, 1], with the number of pairs equal to the number of color components in the ICC profile.
        /// </summary>
        public double[] Range
        {
            get
            {
                double[] range = null;
                PdfCosArray arr = ((this.Array[1] as PdfCosStream)[PdfNames.Range] as PdfCosArray);
                if (arr != null)
                {
                    // Returns null when /Range is absent, rather than the default [0, 1] pairs.
                    range = arr.ToDoubleArray();
                }
                return range;
            }
            set
            {
                PdfCosStream stream = (this.Array[1] as PdfCosStream);
                if (value != null)
                {
                    stream[PdfNames.Range] = new PdfCosArray(value);
                }
                else
                {
                    stream[PdfNames.Range] = null;
                }
            }
        }

        /// <summary>
        /// Gets the number of the color components in the color space.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                return this.ColorComponents;
            }
        }

        /// <summary>
        /// Gets color space type for drawing with fill or stroke operators.
        /// </summary>
        internal override PdfColorSpaceType RemoveConfig
        {
            // Drawing and conversion delegate to the alternate space, so the profile data itself
            // is not used here.
            get { return m_alternateColorSpace.RemoveConfig; }
        }

        /// <summary>
        /// Converts color component values in the color space to RGB values.
        /// This method is internal API and should not be called directly.
        /// </summary>
        /// <param name="color">Color component values to be converted.</param>
        /// <param name="colorOffset">Color array data offset.</param>
        /// <param name="rgb">RGB array data.</param>
        /// <param name="rgbOffset">RGB array data offset.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            m_alternateColorSpace.ConvertToRgb(color, colorOffset, rgb, rgbOffset);
        }

        internal override void ResolveMemory(double[] color, int colorOffset, double[] outColor, int outColorOffset)
        {
            m_alternateColorSpace.ResolveMemory(color, colorOffset, outColor, outColorOffset);
        }

        internal override PdfColor CreateColor(double[] colorComponents)
        {
            PdfIccColor color = new PdfIccColor(this);
            color.ColorComponents = new double[this.ColorComponents];
            // Copies exactly /N values from the input.
            System.Array.Copy(colorComponents, color.ColorComponents, color.ColorComponents.Length);
            return color;
        }
    }
}
