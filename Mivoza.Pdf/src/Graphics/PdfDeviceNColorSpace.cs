using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Mivoza.Pdf.Graphics

{
    /// <summary>
    /// Represents a PDF DeviceN color space.
    /// </summary>
    public class PdfDeviceNColorSpace : PdfColorSpace
    {
        private PdfFunction m_tintTransform;
        private PdfDeviceNColorantNameCollection m_colorantNames;
        private PdfColorSpace m_colorspace;
        private PdfDeviceNAttributes m_attributes;
        private Dictionary<double, byte[]> m_cache;

        /// <summary>
        /// Creates PdfDeviceNColorSpace from existing COS array.
        /// </summary>
        /// <param name="array">COS array.</param>
        internal PdfDeviceNColorSpace(PdfCosArray array)
            : base(array)
        {
            // The COS array holds the name at 0, the colorant names at 1, the alternate space at
            // 2, the tint transform at 3 and optional attributes at 4.
            PdfCosArray colorantsArray = (array[1] as PdfCosArray);
            m_colorantNames = new PdfDeviceNColorantNameCollection(colorantsArray);
            PdfCosObject altLspace = array[2];
            m_colorspace = PdfColorSpace.CreateFromCosColorSpace(altLspace);
            PdfCosDictionary funDict = (array[3] as PdfCosDictionary);
            // If item 3 is not a dictionary, the tint transform stays null, and conversion would
            // then fail on first use.
            if (funDict != null)
            {
                m_tintTransform = PdfFunction.CreateFromCosFunction(funDict);
            }
            // Attributes are optional, so a four-item array leaves m_attributes null.
            if (array.Length > 4)
            {
                PdfCosDictionary attrsDict = (array[4] as PdfCosDictionary);
                if (attrsDict != null)
                {
                    m_attributes = new PdfDeviceNAttributes(attrsDict);
                }
            }
            this.type = PdfColorSpaceType.DeviceN;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";

            // The cache maps a single tint value to its RGB bytes until the tint transform or the
            // alternate space is replaced.
            m_cache = new Dictionary<double, byte[]>();
        }

        /// <summary>
        /// Creates new PdfDeviceNColorSpace. Cyan, Magenta, Yellow, Black colorants are added by default.
        /// </summary>
        public PdfDeviceNColorSpace()
            : base(new PdfCosArray())
        {
            // The items are appended in the required order so that the indexers used by the
            // setters (1, 2, 3) line up.
            this.Array.Add(new PdfCosName("/DeviceN"));
            PdfCosArray colorantsArray = new PdfCosArray();
            this.Array.Add(colorantsArray);
            // The collection wraps the same COS array that was just added, so editing names edits
            // the document.
            m_colorantNames = new PdfDeviceNColorantNameCollection(colorantsArray);
            m_colorspace = new PdfCmykColorSpace();
            this.Array.Add(m_colorspace.ViewAssistant);
            // The default transform maps one input in [0, 1] to four CMYK outputs, matching the
            // CMYK alternate set just above.
            m_tintTransform = new PdfPostScriptFunction();
            m_tintTransform.Domain = new double[] { 0, 1 };
            m_tintTransform.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
            (m_tintTransform as PdfPostScriptFunction).PostScript = new byte[] { 0x7B, 0x64, 0x75, 0x70, 0x20, 0x64, 0x75, 0x70, 0x20, 0x64, 0x75, 0x70, 0x7D };
            this.Array.Add(m_tintTransform.FunctionDictionary);

            this.type = PdfColorSpaceType.DeviceN;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";

            m_cache = new Dictionary<double, byte[]>();
        }

        internal PdfCosArray Array
        {
            get { return this.ViewAssistant as PdfCosArray; }
        }

        /// <summary>
        /// Gets or sets the PdfFunction to transform the PdfDeviceNColor to the alternate colorspace.
        /// </summary>
        public PdfFunction TintTransform
        {
            get
            {
                return m_tintTransform;
            }
            set
            {
                // Null is rejected because conversion always calls the tint transform.
                if (value == null) { throw new ArgumentNullException("TintTransform", "TintTransform cannot be null"); }
                m_tintTransform = value;
                m_cache.Clear();
                // Item 3 of the COS array is kept in step with the field so the written document
                // matches.
                Array[3] = m_tintTransform.FunctionDictionary;
            }
        }

        /// <summary>
        /// Gets the collection of the colorant names.
        /// </summary>
        public PdfDeviceNColorantNameCollection ColorantNames
        {
            get
            {
                return m_colorantNames;
            }
        }

        /// <summary>
        /// Gets or sets the alternate colorspace.
        /// </summary>
        public PdfColorSpace AlternateColorSpace
        {
            get
            {
                return m_colorspace;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null"); }
                m_colorspace = value;
                m_cache.Clear();
                // Item 2 is replaced so the document's alternate space follows the field.
                this.Array[2] = m_colorspace.ViewAssistant;
            }
        }

        /// <summary>
        /// Gets or sets the component names specified in the color space.
        /// </summary>
        public PdfDeviceNAttributes Attributes
        {
            get
            {
                return m_attributes;
            }
            set
            {
                //remove when value is null
                if (value == null)
                {
                    // Only a fifth item is removed; a four-item array is left alone.
                    if (this.Array.Length == 5)
                    {
                        this.Array.RemoveAt(4);
                    }
                }
                m_attributes = value;
                // A four-item array gets the attributes appended as its fifth item.
                if (m_attributes != null && this.Array.Length == 4) { this.Array.Add(m_attributes.DisconnectSelection); }
                else if (m_attributes != null) { this.Array[4] = m_attributes.DisconnectSelection; }
            }
        }

        /// <summary>
        /// Gets the number of the color components in the color space.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                // The component count is the number of colorants, not the alternate space's count.
                return m_colorantNames.Count;
            }
        }

        /// <summary>
        /// Gets color space type for drawing with fill or stroke operators.
        /// </summary>
        internal override PdfColorSpaceType RemoveConfig
        {
            get
            {
                // Drawing uses the alternate space's operators, because devices do not know the
                // colorants.
                return m_colorspace.RemoveConfig;
            }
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
            double[] tint;
            // Only single-component input is cached; multi-component values go through the
            // transform every time.
            if (color.Length > 1)
            {
                tint = m_tintTransform.Calculate(color);
                m_colorspace.ConvertToRgb(tint, 0, rgb, rgbOffset);
            }
            else
            {
                byte[] colorData;

                int i;
                // The key is the exact double tint, so 0.5 and 0.50001 are cached separately.
                if (m_cache.ContainsKey(color[0]))
                {
                    colorData = m_cache[color[0]];
                    for (i = 0; i < 3; i++)
                    {
                        rgb[rgbOffset + i] = colorData[i];
                    }
                }
                else
                {
                    tint = m_tintTransform.Calculate(color);
                    m_colorspace.ConvertToRgb(tint, 0, rgb, rgbOffset);
                    //cache converted color 
                    colorData = new byte[3];
                    for (int j = 0; j < 3; j++)
                    {
                        colorData[j] = rgb[rgbOffset + j];
                    }
                    m_cache[color[0]] = colorData;
                }
            }
        }

        internal override void ResolveMemory(double[] color, int colorOffset, double[] outColor, int outColorOffset)
        {
            // The result is in the alternate space's components, so outColor must have room for
            // that count.
            double[] calc = m_tintTransform.Calculate(color);
            m_colorspace.ResolveMemory(calc, 0, outColor, outColorOffset);
        }

        internal override PdfColor CreateColor(double[] colorComponents)
        {
            PdfDeviceNColor color = new PdfDeviceNColor(this);
            // Only ColorComponentCount values are copied; extra input is ignored, and shorter
            // input throws.
            color.ColorComponents = new double[this.ColorComponentCount];
            System.Array.Copy(colorComponents, color.ColorComponents, color.ColorComponents.Length);
            return color;
        }
    }
}
