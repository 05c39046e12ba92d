/*
 * Expands three-byte pixels into four-byte RGBA output by reversing the three color bytes and
 * adding 255 as alpha. The source pixel and channel are worked out from the stream position, so
 * reads may start and end mid-pixel.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class BgrToRgbaStream : RgbaSurfaceStream
    {
        internal BgrToRgbaStream(PdfBgrRenderingSurface surface) : base(surface) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }

            int readCount = (int)Math.Min(this.length - this.position, count);
            count = readCount;
            PdfBgrRenderingSurface surface = this.sourceSurface as PdfBgrRenderingSurface;
            // Source offset of the current pixel: every 4 output bytes use 3 source bytes.
            // Position 6 gives i = 3 and c = 2.
            int i = ((int)this.position / 4) * 3;
            int c = (int)this.position % 4;

            while (count > 0)
            {
                // c = 0, 1, 2 read bytes i + 2, i + 1, i; c = 3 is the opaque alpha. In the
                // example above, byte 3 of the source is read.
                buffer[offset] = (c == 3) ? (byte)255 : surface.Bitmap[i + 2 - c];

                c++;
                if (c == 4)
                {
                    c = 0;
                    i += 3;
                }
                count--;
                offset++;
            }
            this.position += readCount;
            return readCount;
        }
    }
}
