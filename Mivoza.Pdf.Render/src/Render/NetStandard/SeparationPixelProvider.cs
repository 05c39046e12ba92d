using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Reads a Separation image: one tint byte per pixel, like DeviceNPixelProvider with a single
    /// component.
    /// </summary>
    internal class SeparationPixelProvider : PixelProvider
    {
        private double[] mTint;

        internal SeparationPixelProvider(PdfVisualImage image)
            : base(image)
        {
            mTint = new double[1];
        }

        /// <summary>
        /// The tint is scaled to 0..1 and converted to RGB through the color space; alpha at
        /// offset + 3 is opaque.
        /// </summary>
        internal override void ReadPixel(int X, int Y, byte[] bytes, int offset)
        {
            this.image.ImageStream.Position = Y * this.image.Width + X;
            int tint = this.image.ImageStream.ReadByte();
            mTint[0] = (tint < 0 ? 0 : tint) / 255.0;

            this.image.ColorSpace.ConvertToRgb(mTint, 0, bytes, offset);
            bytes[offset + 3] = 0xFF;
        }

        /// <summary>
        /// Tints are copied unconverted, each followed by an opaque alpha byte.
        /// </summary>
        internal override void ReadPixels(int X, int Y, int count, byte[] bytes, int stream)
        {
            byte[] tints = new byte[count];

            this.image.ImageStream.Position = Y * this.image.Width + X;
            this.image.ImageStream.Read(tints, 0, tints.Length);

            for (int i = 0; i < count; i++)
            {
                bytes[stream + 2 * i] = tints[i];
                bytes[stream + 2 * i + 1] = 0xFF;
            }
        }
    }
}
