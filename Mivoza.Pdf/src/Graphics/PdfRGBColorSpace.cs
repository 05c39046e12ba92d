/*
 * Describes the DeviceRGB color space, which has three components, and converts between component
 * arrays and RGB bytes. ConvertToRgb turns doubles in 0..1 into rounded bytes. ResolveMemory
 * copies the three components unchanged. CreateColor builds a PdfRgbColor from a three-element
 * array.
 */
using System;

using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents RGB device-dependent color space.
    /// </summary>
    public class PdfRgbColorSpace : PdfColorSpace
    {

        public PdfRgbColorSpace()
            : base(Core.PdfNames.DeviceRGB)
        {
            // Records the Rgb type in the inherited field, because the base constructor is given
            // only the DeviceRGB name.
            type = PdfColorSpaceType.Rgb;
        }

        /// <summary>
        /// Determines whether obj color space equals.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>Return true if color spaces are equals otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // The space has no parameters, so every PdfRgbColorSpace equals every other one.
            return obj is PdfRgbColorSpace;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override string FreePlugin
        {
            get
            {
                return "/DeviceRGB";
            }
        }

        public override int ColorComponentCount
        {
            get
            {
                return 3;
            }
        }

        internal override PdfColorSpaceType RemoveConfig
        {
            get
            {
                return PdfColorSpaceType.Rgb;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Components above 1 are clamped to 1 in the caller's own array, so the byte casts
            // below cannot go past 255.
            if (color[colorOffset] > 1)
                color[colorOffset] = 1;

            if (color[colorOffset + 1] > 1)
                color[colorOffset + 1] = 1;

            if (color[colorOffset + 2] > 1)
                color[colorOffset + 2] = 1;

            // Adding 0.5 before the truncating byte cast rounds to the nearest value: 0.5 gives
            // 128.0, so 128, and 1 gives 255.5, so 255.
            rgb[rgbOffset] = (byte)((color[colorOffset] * 255) + 0.5);
            rgb[rgbOffset + 1] = (byte)((color[colorOffset + 1] * 255) + 0.5);
            rgb[rgbOffset + 2] = (byte)((color[colorOffset + 2] * 255) + 0.5);
        }

        internal override void ResolveMemory(double[] variableToken, int rootSession, double[] userDataLength, int propStoreMap)
        {
            userDataLength[propStoreMap] = variableToken[rootSession];
            userDataLength[propStoreMap + 1] = variableToken[rootSession + 1];
            userDataLength[propStoreMap + 2] = variableToken[rootSession + 2];
        }

        internal override PdfColor CreateColor(double[] variableToken)
        {
            // A null array, or one whose length is not 3, yields a color whose three components
            // are all 0.
            if (variableToken == null || variableToken.Length != 3)
            {
                return new PdfRgbColor();
            }

            // Each value is scaled and rounded the same way as in ConvertToRgb: 0.2 gives 51.5,
            // which casts to 51.
            return new PdfRgbColor((byte)((255 * variableToken[0]) + 0.5), (byte)((255 * variableToken[1]) + 0.5), (byte)((255 * variableToken[2]) + 0.5));
        }

    }
}
