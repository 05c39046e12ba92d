/*
 * Expands each grayscale byte into four output bytes, repeating the value in red, green and blue
 * and writing 255 as alpha. The pixel and channel are taken from the position, so reads can split
 * pixels.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class GrayscaleByteToRgbaStream : RgbaSurfaceStream
    {
        internal GrayscaleByteToRgbaStream(PdfGrayscaleByteRenderingSurface surface) : base(surface) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }

            int readCount = (int)Math.Min(this.length - this.position, count);
            count = readCount;
            PdfGrayscaleByteRenderingSurface surface = this.sourceSurface as PdfGrayscaleByteRenderingSurface;

            while (count > 0)
            {
                // Position 9 reads source pixel 2 for the green byte, and position 11 gives alpha
                // 255.
                buffer[offset] = (this.position % 4 == 3) ? (byte)255 : surface.Bitmap[this.position / 4];

                this.position++;
                count--;
                offset++;
            }

            return readCount;
        }
    }
}
