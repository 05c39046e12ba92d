using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class IconEventArgs : MemoryOptions
    {
        internal IconEventArgs(DiskEventArgs surface) : base(surface) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // The stream holds a surface with 4 bytes per pixel stored as alpha first; each pixel
            // is rotated to RGBA. Reads are assumed to be multiples of 4 bytes.
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return 0;
            }

            int readCount = (int)Math.Min(captionHandle - userDataLength, count);
            count = readCount;
            var surface = nextVersion as DiskEventArgs;

            while (count > 0)
            {
                buffer[offset] = surface.Bitmap[userDataLength + 1];
                buffer[offset + 1] = surface.Bitmap[userDataLength + 2];
                buffer[offset + 2] = surface.Bitmap[userDataLength + 3];
                buffer[offset + 3] = surface.Bitmap[userDataLength + 0];

                count -= 4;
                offset += 4;
                userDataLength += 4;
            }
            return readCount;
        }
    }
}
