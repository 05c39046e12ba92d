using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class DatabaseLayout : MemoryOptions
    {
        private PdfBgraByteRenderingSurface surface;
        internal DatabaseLayout(PdfBgraByteRenderingSurface surface) : base(surface) 
        {
            this.surface = surface;

        }

        public override int ReadByte()
        {
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return -1;
            }
            // ReadByte returns the raw stored BGRA bytes without reordering, unlike Read.
            return surface.Bitmap[userDataLength++];
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return 0;
            }
            int readCount = (int)Math.Min(captionHandle - userDataLength, count);
            count = readCount;

            while (count > 0)
            {
                // B and R are swapped to give RGBA; the position moves 4 bytes at a time, so
                // counts are expected to be multiples of 4.
                buffer[offset] = surface.Bitmap[userDataLength + 2];
                buffer[offset + 1] = surface.Bitmap[userDataLength + 1];
                buffer[offset + 2] = surface.Bitmap[userDataLength + 0];
                buffer[offset + 3] = surface.Bitmap[userDataLength + 3];

                count -= 4;
                offset += 4;
                userDataLength += 4;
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
