using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF device gray colorspace.
    /// </summary>
    public class PdfGrayColorSpace : PdfColorSpace
    {

        /// <summary>
        /// Creates new PdfGraySpace.
        /// </summary>
        public PdfGrayColorSpace()
            : base(PdfNames.DeviceGray)
        {
            type = PdfColorSpaceType.Gray;
        }
        /// <summary>
        /// Gets the name of the color space.
        /// </summary>
        internal override string FreePlugin
        {
            get { return "/DeviceGray"; }
        }

        public override bool Equals(object obj)
        {
            // Any two gray spaces are equal, since DeviceGray has no parameters.
            return (obj as PdfGrayColorSpace) != null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets the number of the color components in the color space.
        /// </summary>
        public override int ColorComponentCount
        {
            get { return 1; }
        }

        internal override PdfColorSpaceType RemoveConfig
        {
            get { return PdfColorSpaceType.Gray; }
        }

        /// <summary>
        /// Converts gray component to rgb component.
        /// This method is internal API and should not be called directly.
        /// </summary>
        /// <param name="color">Color component values to be converted.</param>
        /// <param name="colorOffset">Color array data offset.</param>
        /// <param name="rgb">RGB array data.</param>
        /// <param name="rgbOffset">RGB array data offset.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // The input array itself is clamped, so the caller's values change.
            if (color[colorOffset] < 0)
            {
                color[colorOffset] = 0;
            }
            if (color[colorOffset] > 1)
            {
                color[colorOffset] = 1;
            }
            // Adding 0.5 before the cast rounds to nearest, for example 0.5*255 = 127.5 becomes
            // 128.
            rgb[rgbOffset] = rgb[rgbOffset + 1] = rgb[rgbOffset + 2] = (byte)((color[colorOffset] * 255) + 0.5);
        }

        internal override void ResolveMemory(double[] color, int colorOffset, double[] outColor, int outColorOffset)
        {
            outColor[outColorOffset] = color[colorOffset];
        }

        internal override PdfColor CreateColor(double[] colorComponents)
        {
            // Null or empty input yields black (gray 0).
            if (colorComponents == null || colorComponents.Length == 0)
            {
                colorComponents = new double[1];
            }
            return new PdfGrayColor(colorComponents[0]);
        }
    }
}
