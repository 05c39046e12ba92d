/*
 * Streams a one-byte-per-pixel gray surface exactly as stored, copying bytes from the current
 * position.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class Gray8RawStream : RawSurfaceStream
    {
        internal Gray8RawStream(PdfGray8RenderingSurface surface)
            : base(surface)
        {
            // One byte per pixel, so the length is the pixel count; 20 by 5 gives 100.
            this.length = surface.width * surface.height;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }
            // Clamped to the bytes left, so the copy never runs past the stored pixels.
            int readCount = (int)Math.Min(this.length - this.position, count);
            Array.Copy((this.sourceSurface as PdfGray8RenderingSurface).Bitmap, (int)this.position, buffer, offset, readCount);

            this.position += readCount;
            return readCount;
        }
    }
}
