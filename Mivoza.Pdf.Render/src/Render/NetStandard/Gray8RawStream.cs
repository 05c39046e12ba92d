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
            // The length is one byte per pixel, so the stream yields raw gray values.
            this.captionHandle = surface.width * surface.height;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return 0;
            }
            int readCount = (int)Math.Min(captionHandle - userDataLength, count);
            Array.Copy((nextVersion as PdfGray8RenderingSurface).Bitmap, (int)userDataLength, buffer, offset, readCount);

            userDataLength += readCount;
            return readCount;
        }
    }
}
