/*
 * Models a PDF Indexed color space, where each color is one integer index into a byte lookup table
 * whose entries hold values in a base color space. The COS array keeps four items in order: the
 * Indexed name, the base space, the highest index and the lookup table; the properties read and
 * write those items directly. Init expands the lookup table into two caches, RGB bytes for
 * ConvertToRgb and base-space doubles for ResolveMemory, and must run before either of them, since
 * both caches start null. Init only fills a cache that is still null, so setters called after Init
 * leave the caches as they were.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF indexed color space.
    /// </summary>
    public class PdfIndexedColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Space whose values the lookup bytes hold; an ICCBased base read from a file is replaced
        /// here by a matching device space.
        /// </summary>
        private PdfColorSpace m_colorspace;
        /// <summary>
        /// Three RGB bytes per index, built by Init and read by ConvertToRgb.
        /// </summary>
        private byte[] m_rgbColorTable;
        /// <summary>
        /// Lookup entries as doubles scaled from bytes by 255, or resolved to the alternate space
        /// for DeviceN and Separation bases; built by Init and read by ResolveMemory.
        /// </summary>
        private double[] m_componentsColorTable;

        /// <summary>
        /// Creates PdfIndexedColorSpace from existing COS array.
        /// </summary>
        /// <param name="array">COS array.</param>
        internal PdfIndexedColorSpace(PdfCosArray array)
            : base(array)
        {
            // Item 0 is the Indexed name, so the base space is item 1.
            PdfCosObject colorSpaceArray = array[1];
            m_colorspace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceArray);
            PdfIccColorSpace iccCs = m_colorspace as PdfIccColorSpace;
            // An ICCBased base is swapped for the device space matching its alternate's type, so
            // conversion goes through that device space rather than the profile; any other
            // alternate type keeps the ICC space.
            if (iccCs != null)
            {
                //iccbased -> base should change to gray, rgb, cmyk
                switch (iccCs.AlternateColorSpace.Type)
                {
                    case PdfColorSpaceType.Gray:
                        {
                            m_colorspace = new PdfGrayColorSpace();
                            break;
                        }
                    case PdfColorSpaceType.Rgb:
                        {
                            m_colorspace = new PdfRgbColorSpace();
                            break;
                        }
                    case PdfColorSpaceType.Cmyk:
                        {
                            m_colorspace = new PdfCmykColorSpace();
                            break;
                        }
                }
            }
            this.type = PdfColorSpaceType.Indexed;
        }

        /// <summary>
        /// Creates PdfIndexedColorSpace with base color space RGB and 0 colors defined.
        /// </summary>
        public PdfIndexedColorSpace()
            : base(new PdfCosArray())
        {
            this.Array.Add(PdfNames.Indexed);
            this.m_colorspace = new PdfRgbColorSpace();
            this.Array.Add(m_colorspace.ViewAssistant);
            // The highest index, so 0 here means one color.
            this.Array.Add(new PdfCosNumber(0));
            PdfCosStream colortable = new PdfCosStream();
            // Three zero bytes form the RGB entry for index 0, which is black.
            colortable.Stream = new byte[3];
            this.Array.Add(colortable);

            this.type = PdfColorSpaceType.Indexed;
        }

        internal PdfCosArray Array
        {
            get { return this.ViewAssistant as PdfCosArray; }
        }

        /// <summary>
        /// Gets or sets the base color space.
        /// </summary>
        public PdfColorSpace BaseColorSpace
        {
            get
            {
                return m_colorspace;
            }
            set
            {
                // Null is rejected because the base supplies the component count used by
                // ColorTable and Init.
                if (value == null) { throw new ArgumentNullException("BaseColorSpace", "BaseColorSpace cannot be null"); }
                m_colorspace = value;
                Array[1] = m_colorspace.ViewAssistant;
            }
        }

        /// <summary>
        /// Gets or sets the number of the colors defined in the color space.
        /// </summary>
        public int ColorCount
        {
            set
            {
                if (value <= 0) { throw new ArgumentOutOfRangeException("ColorCount", "ColorCount cannot be less than or equal to zero."); }
                // Stored as the highest index, so ColorCount 256 is written as 255.
                Array[2] = new PdfCosNumber(value - 1);
            }
            get
            {
                // Adds one to the stored highest index, so a stored 0 reads as one color.
                return this.Array.GetElementAsInt(2) + 1;
            }
        }

        /// <summary>
        /// Gets or sets the color table.
        /// </summary>
        public byte[] ColorTable
        {
            get
            {
                byte[] value = null;
                // The lookup table may be a stream, read in decoded form, or a string holding the
                // raw bytes.
                PdfCosStream cosStream = this.Array[3] as PdfCosStream;
                PdfCosString cosString;
                if (cosStream != null)
                {
                    value = (cosStream.DecodedStream as PdfBlockStream).ToArray();
                }
                else
                {
                    cosString = this.Array[3] as PdfCosString;
                    if (cosString != null)
                    {
                        value = cosString.BinaryValue;
                    }
                }
                // For example, 4 colors over an RGB base need 4 * 3 = 12 bytes; a 10-byte table
                // gets two 0xFF bytes appended, while a table of 12 or more bytes is returned
                // unchanged.
                int reqLength = this.ColorCount * m_colorspace.ColorComponentCount;
                //If color table contains less bytes then required then pad it with 0xFF up to the needed size
                if (value == null || value.Length < reqLength)
                {
                    byte[] ct = new byte[reqLength];
                    if (value == null) //if empty create white color table by default
                    {
                        for (int j = 0; j < ct.Length; j++)
                        {
                            ct[j] = 0xFF;
                        }
                    }
                    else
                    {
                        // Existing bytes keep their positions so each index still maps to the same
                        // offset.
                        System.Buffer.BlockCopy(value, 0, ct, 0, value.Length);
                        for (int j = value.Length; j < ct.Length; j++)
                        {
                            ct[j] = 0xFF;
                        }
                    }
                    value = ct;
                }
                return value;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("ColorTable", "ColorTable cannot be null"); }
                PdfCosStream cosStream = this.Array[3] as PdfCosStream;
                if (cosStream != null)
                {
                    // The new bytes are raw, so any old filter is dropped to keep the stream from
                    // being decoded with it.
                    cosStream[PdfNames.Filter] = null;
                    cosStream.Stream = value;
                }
                else
                {
                    // If item 3 is neither a stream nor a string, the setter stores nothing.
                    PdfCosString cosString = this.Array[3] as PdfCosString;
                    if (cosString != null)
                    {
                        cosString.BinaryValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns RGB color table for the indexed colorspace.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] RgbColorTable
        {
            get
            {
                // Null until Init has run.
                return m_rgbColorTable;
            }
        }
        internal double[] ComponentsColorTable
        {
            get
            {
                return m_componentsColorTable;
            }
        }

        /// <summary>
        /// Gets the number of the color components in the color space.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                // A color here is a single index, whatever the base space holds per entry.
                return 1;
            }
        }

        /// <summary>
        /// Gets color space type for drawing with fill or stroke operators.
        /// </summary>
        internal override PdfColorSpaceType RemoveConfig
        {
            get
            {
                // Fill and stroke use the base space's type.
                return m_colorspace.RemoveConfig;
            }
        }

        /// <summary>
        /// Init indexed color space.
        /// This method is internal API and should not be called directly.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Init()
        {

            // Built once; later calls keep the existing table.
            if (this.m_rgbColorTable == null)
            {
                PdfColorSpaceType scType = m_colorspace.Type;
                switch (scType)
                {
                    case PdfColorSpaceType.Rgb:
                    case PdfColorSpaceType.CalRgb:
                        {
                            // An RGB base already stores three bytes per entry, so the padded
                            // table is used as is.
                            this.m_rgbColorTable = this.ColorTable;
                            break;
                        }
                    case PdfColorSpaceType.Gray:
                    case PdfColorSpaceType.CalGray:
                        {
                            // Each gray byte is repeated three times, so 0x80 becomes 0x80, 0x80,
                            // 0x80.
                            byte[] ct = this.ColorTable;
                            m_rgbColorTable = new byte[3 * ct.Length];
                            for (int i = 0; i < ct.Length; i++)
                            {
                                m_rgbColorTable[3 * i] = ct[i];
                                m_rgbColorTable[3 * i + 1] = ct[i];
                                m_rgbColorTable[3 * i + 2] = ct[i];
                            }
                            break;
                        }
                    default:
                        {
                            // Each entry's bytes are scaled to 0..1 and converted by the base
                            // space, writing three bytes at i * 3; a CMYK entry, for instance,
                            // reads four bytes starting at i * 4.
                            int clrCount = this.ColorCount;
                            m_rgbColorTable = new byte[3 * clrCount];
                            byte[] colorTable = this.ColorTable;
                            int numComponents = m_colorspace.ColorComponentCount;
                            double[] tempColor = new double[numComponents];
                            for (int i = 0; i < clrCount; i++)
                            {
                                for (int j = 0; j < numComponents; j++)
                                {
                                    tempColor[j] = colorTable[i * numComponents + j] / 255.0;
                                }
                                m_colorspace.ConvertToRgb(tempColor, 0, m_rgbColorTable, i * 3);
                            }
                            break;
                        }
                }
            }
            // Built once, like the RGB table above.
            if (this.m_componentsColorTable == null)
            {
                PdfColorSpaceType scType = m_colorspace.Type;
                switch (scType)
                {
                    case PdfColorSpaceType.Rgb:
                    case PdfColorSpaceType.CalRgb:
                        {
                            // The RGB table is set again from the padded lookup and each byte is
                            // divided by 255, so 255 becomes 1.0.
                            this.m_rgbColorTable = this.ColorTable;
                            this.m_componentsColorTable = new double[m_rgbColorTable.Length];
                            for (int i = 0; i < m_rgbColorTable.Length; i++)
                            {
                                this.m_componentsColorTable[i] = this.m_rgbColorTable[i] / 255.0;
                            }
                            break;
                        }
                    case PdfColorSpaceType.Gray:
                    case PdfColorSpaceType.CalGray:
                        {
                            byte[] ct = this.ColorTable;
                            this.m_componentsColorTable = new double[ct.Length];
                            for (int i = 0; i < ct.Length; i++)
                            {
                                this.m_componentsColorTable[i] = ct[i] / 255.0;
                            }
                            break;
                        }
                    case PdfColorSpaceType.DeviceN:
                        {
                            int clrCount = this.ColorCount;
                            byte[] colorTable = this.ColorTable;
                            // ResolveMemory on DeviceN runs the tint transform, so each output
                            // entry has the alternate space's width; two colorants with a CMYK
                            // alternate give 4 doubles per index.
                            int targetCompCount = (m_colorspace as PdfDeviceNColorSpace).AlternateColorSpace.ColorComponentCount;
                            int numComponents = m_colorspace.ColorComponentCount;
                            double[] tempColor = new double[numComponents];
                            this.m_componentsColorTable = new double[targetCompCount * clrCount];
                            for (int i = 0; i < clrCount; i++)
                            {
                                for (int j = 0; j < numComponents; j++)
                                {
                                    tempColor[j] = colorTable[i * numComponents + j] / 255.0;
                                }
                                m_colorspace.ResolveMemory(tempColor, 0, this.m_componentsColorTable, i * targetCompCount);
                            }
                            break;
                        }
                    default:
                        {
                            int clrCount = this.ColorCount;
                            byte[] colorTable = this.ColorTable;
                            int numComponents = m_colorspace.ColorComponentCount;
                            double[] tempColor = new double[numComponents];
                            // A Separation base also resolves to its alternate's width; other
                            // bases keep their own component count.
                            int targetCompCount = numComponents;
                            var sc = m_colorspace as PdfSeparationColorSpace;
                            if (sc != null)
                            {
                                targetCompCount = sc.AlternateColorSpace.ColorComponentCount;
                            }
                            this.m_componentsColorTable = new double[targetCompCount * clrCount];
                            for (int i = 0; i < clrCount; i++)
                            {
                                for (int j = 0; j < numComponents; j++)
                                {
                                    tempColor[j] = colorTable[i * numComponents + j] / 255.0;
                                }
                                m_colorspace.ResolveMemory(tempColor, 0, this.m_componentsColorTable, i * targetCompCount);
                            }
                            break;
                        }
                }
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
            // Index 2 reads bytes 6 to 8; with a 9-byte table, 6 < 7 passes, while index 3 gives 9
            // and leaves the rgb bytes unchanged.
            int index = 3 * (int)color[colorOffset];
            if (index < m_rgbColorTable.Length - 2)
            {
                rgb[rgbOffset] = m_rgbColorTable[index];
                rgb[rgbOffset + 1] = m_rgbColorTable[index + 1];
                rgb[rgbOffset + 2] = m_rgbColorTable[index + 2];
            }
        }

        internal override void ResolveMemory(double[] color, int colorOffset, double[] outColor, int outColorOffset)
        {
            // The component is truncated to an integer index.
            int index = (int)color[colorOffset];
            // Each index takes a block of the base space's component count from the component
            // table.
            int numComponents = m_colorspace.ColorComponentCount;
            for (int j = 0; j < numComponents; j++)
            {
                outColor[outColorOffset + j] = m_componentsColorTable[j + (numComponents * index)];
            }
        }

        internal override PdfColor CreateColor(double[] colorComponents)
        {
            // Only the first component is used, truncated; the ColorIndex setter throws if it
            // falls outside 0 to ColorCount - 1.
            return new PdfIndexedColor(this) { ColorIndex = (int)colorComponents[0] };
        }
    }
}
