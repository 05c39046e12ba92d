/*
 * Streams a three-byte-per-pixel surface as RGB by swapping the first and third byte of every
 * pixel. The stream length comes from the surface size, and each read copies straight from the
 * bitmap before fixing up the swapped bytes.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class BgrToRgbStream : RawSurfaceStream
    {
        internal BgrToRgbStream(PdfBgrRenderingSurface surface)
            : base(surface)
        {
            // Three bytes per pixel; a 10 by 4 surface gives 120 bytes.
            this.length = surface.width * surface.height * 3;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }
            int readCount = (int)Math.Min(this.length - this.position, count);
            // Bulk copy first; this leaves the middle byte of each pixel already in place.
            Array.Copy((this.sourceSurface as PdfBgrRenderingSurface).Bitmap, (int)this.position, buffer, offset, readCount);

            byte swaper;
            // Each byte's channel follows from its absolute position, so reads may start mid-pixel.
            for (int i = 0; i < readCount; i++)
            {
                int position = (int)this.position + i;
                int channel = position % 3;
                if (channel == 1)
                {
                    continue;
                }
                // Reads from the source bitmap, not the buffer, so a read that starts on byte 2 of
                // a pixel can still fetch byte 0. Channel 0 takes position + 2 and channel 2 takes
                // position - 2; for example, position 5 takes byte 3.
                swaper = (this.sourceSurface as PdfBgrRenderingSurface).Bitmap[position + 2 - 2 * channel];
                buffer[offset + i] = swaper;
            }
            this.position += readCount;
            return readCount;
        }
    }
}
