using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class GrayscaleByteRawStream : RawSurfaceStream
    {
        internal GrayscaleByteRawStream(PdfGrayscaleByteRenderingSurface surface)
            : base(surface)
        {
            // The length is one byte per pixel, and the bytes are passed through unchanged.
            this.captionHandle = surface.width * surface.height;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return 0;
            }
            int readCount = (int)Math.Min(captionHandle - userDataLength, count);
            Array.Copy((nextVersion as PdfGrayscaleByteRenderingSurface).Bitmap, (int)userDataLength, buffer, offset, readCount);

            userDataLength += readCount;
            return readCount;
        }
    }
}
