using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class BgraByteToRgbaStream : RgbaSurfaceStream
    {
        private PdfBgraByteRenderingSurface surface;
        internal BgraByteToRgbaStream(PdfBgraByteRenderingSurface surface) : base(surface) 
        {
            this.surface = surface;

        }

        public override int ReadByte()
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return -1;
            }
            // ReadByte returns the raw stored BGRA bytes without reordering, unlike Read.
            return surface.Bitmap[this.position++];
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }
            int readCount = (int)Math.Min(this.length - this.position, count);
            count = readCount;

            while (count > 0)
            {
                // B and R are swapped to give RGBA; each byte's channel follows from the position,
                // so reads may start and end mid-pixel.
                int c = (int)(this.position % 4);
                buffer[offset] = surface.Bitmap[this.position - c + (c == 3 ? 3 : 2 - c)];

                count--;
                offset++;
                this.position++;
            }
            return readCount;
        }

        public override byte[] ToArray()
        {
            // This returns the surface's own BGRA array, not a converted copy.
            return surface.Bitmap;
        }
    }
}
