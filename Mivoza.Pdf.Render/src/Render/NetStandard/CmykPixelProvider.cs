/*
 * Reads CMYK samples stored as four bytes per pixel in row-major order and writes each pixel into
 * the caller's buffer as five bytes: the four components unchanged, then an opaque 0xFF alpha
 * byte.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class CmykPixelProvider : PixelProvider
    {
        internal CmykPixelProvider(PdfVisualImage image)
            : base(image)
        {

        }

        internal override void ReadPixel(int i, int j, byte[] bytes, int offset)
        {
            // Pixel (i, j) starts at byte (j * Width + i) * 4 of the stream; e.g. width 10 puts
            // pixel (3, 2) at byte 92.
            int imagepos = (j * this.image.Width + i) * 4;
            this.image.ImageStream.Position = imagepos;
            this.image.ImageStream.Read(bytes, offset, 4);

            bytes[offset + 4] = 0xFF;
        }

        internal override void ReadPixels(int X, int Y, int count, byte[] bytes, int stream)
        {
            int imagepos = 0;
            int i = 0;
            while (count-- > 0)
            {
                imagepos = (Y * image.Width + X) * 4;
                image.ImageStream.Position = imagepos;
                // Output pixels are five bytes apart, so pixel i's components go to stream + 5 * i
                // and its alpha byte follows them.
                int num = image.ImageStream.Read(bytes, stream + 5 * i, 4);
                bytes[stream + 5 * i + 4] = 0xFF;

                i++;
                X++;
            }
        }
    }
}
