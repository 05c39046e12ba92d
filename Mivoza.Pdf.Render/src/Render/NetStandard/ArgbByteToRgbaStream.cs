using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class ArgbByteToRgbaStream : RgbaSurfaceStream
    {
        internal ArgbByteToRgbaStream(ArgbByteRenderingSurface surface) : base(surface) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // The stream holds a surface with 4 bytes per pixel stored as alpha first; each pixel
            // is rotated to RGBA, one byte at a time, so reads may start and end mid-pixel.
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }

            int readCount = (int)Math.Min(this.length - this.position, count);
            count = readCount;
            var surface = this.sourceSurface as ArgbByteRenderingSurface;

            while (count > 0)
            {
                int c = (int)(this.position % 4);
                buffer[offset] = surface.Bitmap[this.position - c + (c + 1) % 4];

                count--;
                offset++;
                this.position++;
            }
            return readCount;
        }
    }
}
