/*
 * Reads DeviceN pixels stored as one byte per colorant, with mColorCount colorants per pixel in
 * row-major order. ReadPixel converts one pixel to RGB through the image's color space and sets
 * the byte after the RGB triple to 0xFF. ReadPixels instead copies the raw colorant bytes for a
 * run and follows each pixel with a 0xFF byte, so the two methods write different layouts.
 */
using System.Collections.Generic;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;

using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class DeviceNPixelProvider : PixelProvider
    {
        private Dictionary<byte, int> mColorMap;
        /// <summary>
        /// Holds colorant values scaled to 0..1 and is reused by every ReadPixel call on the same
        /// instance before being handed to ConvertToRgb.
        /// </summary>
        private double[] mColor;
        private int mColorCount;

        internal DeviceNPixelProvider(PdfVisualImage image)
            : base(image)
        {
            mColorMap = new Dictionary<byte, int>();

            mColorCount = image.ColorSpace.ColorComponentCount;
            mColor = new double[mColorCount];
        }

        internal override void ReadPixel(int X, int Y, byte[] bytes, int offset)
        {
            byte[] color = new byte[mColorCount];

            int imagepos = (Y * this.image.Width + X) * mColorCount;
            this.image.ImageStream.Position = imagepos;

            this.image.ImageStream.Read(color, 0, color.Length);

            for (int i = 0; i < color.Length; i++)
            {
                // Dividing by 255.0 maps bytes 0..255 onto 0.0..1.0; e.g. 128 becomes about 0.502.
                mColor[i] = color[i] / 255.0;
            }

            this.image.ColorSpace.ConvertToRgb(mColor, 0, bytes, offset);
            bytes[offset + 3] = 0xFF;
        }

        internal override void ReadPixels(int X, int Y, int count, byte[] bytes, int stream)
        {
            byte[] color = new byte[count * mColorCount];

            int imagepos = (Y * this.image.Width + X) * mColorCount;
            this.image.ImageStream.Position = imagepos;

            this.image.ImageStream.Read(color, 0, color.Length);

            int index = 0;
            for (int i = 0; i < count; i++)
            {
                index = 0;
                while (index < mColorCount)
                {
                    // Each output pixel takes mColorCount + 1 bytes; with two colorants, pixel 3
                    // fills stream+9 and stream+10, and its 0xFF lands at stream+11.
                    bytes[stream + i * (mColorCount + 1) + index] = color[i * mColorCount + index];
                    index++;
                }
                bytes[stream + i * (mColorCount + 1) + index] = 0xFF;
            }
        }
    }

}
