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
            // Rows are padded to whole bytes: a width of 10 needs 2 bytes per row, so height 5
            // gives 10 bytes.
            this.captionHandle = ((surface.width + 7) / 8) * surface.height;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return 0;
            }
            int readCount = (int)Math.Min(captionHandle - userDataLength, count);
            // The packed bits are passed through unchanged, with no expansion to RGBA.
            Array.Copy((nextVersion as PdfBlackWhiteRenderingSurface).Bitmap, (int)userDataLength, buffer, offset, readCount);

            userDataLength += readCount;
            return readCount;
        }
    }
}
