/*
 * Expands each gray byte into four RGBA bytes: the gray value goes into the first three and 255
 * into the fourth. Both the source pixel and the channel come from the position alone, so reads
 * may begin mid-pixel.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class Gray8ToRgbaStream : RgbaSurfaceStream
    {
        internal Gray8ToRgbaStream(PdfGray8RenderingSurface surface) : base(surface) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }

            int readCount = (int)Math.Min(this.length - this.position, count);
            count = readCount;
            var surface = this.sourceSurface as PdfGray8RenderingSurface;

            while (count > 0)
            {
                // position / 4 picks the source pixel and position % 4 picks the channel; for
                // example, position 9 reads Bitmap[2], and position 11 writes 255.
                buffer[offset] = (this.position % 4 == 3) ? (byte)255 : surface.Bitmap[this.position / 4];

                this.position++;
                count--;
                offset++;
            }

            return readCount;
        }
    }
}
