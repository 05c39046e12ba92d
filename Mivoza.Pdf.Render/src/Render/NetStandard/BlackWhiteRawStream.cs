/*
 * Streams a one-bit-per-pixel surface exactly as stored, with no conversion.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class BlackWhiteRawStream : RawSurfaceStream
    {
        internal BlackWhiteRawStream(PdfBlackWhiteRenderingSurface surface)
            : base(surface)
        {
            // Each row is rounded up to whole bytes, at 8 pixels per byte: a width of 10 takes 2
            // bytes per row, so a height of 3 gives 6 bytes.
            this.length = ((surface.width + 7) / 8) * surface.height;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }
            // Clamped to the bytes left; at the end, Read returns 0 from the check above.
            int readCount = (int)Math.Min(this.length - this.position, count);
            Array.Copy((this.sourceSurface as PdfBlackWhiteRenderingSurface).Bitmap, (int)this.position, buffer, offset, readCount);

            this.position += readCount;
            return readCount;
        }
    }
}
