using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class GroupResolver : MemoryOptions
    {
        internal GroupResolver(PdfGray8RenderingSurface surface) : base(surface) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return 0;
            }

            int readCount = (int)Math.Min(captionHandle - userDataLength, count);
            count = readCount;
            var surface = nextVersion as PdfGray8RenderingSurface;

            while (count > 0)
            {
                // Each gray byte is copied into R, G and B; the output position divided by 4 gives
                // the source pixel.
                buffer[offset] = buffer[offset + 1] = buffer[offset + 2] = surface.Bitmap[userDataLength / 4];
                buffer[offset + 3] = 255;

                // The position only moves in steps of 4, so a count that is not a multiple of 4
                // still writes a whole pixel.
                userDataLength += 4;
                count -= 4;
                offset += 4;
            }

            return readCount;
        }
    }
}
