using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class OutlineResolver : DomainDesigner
    {
        internal OutlineResolver(PdfBgrRenderingSurface surface)
            : base(surface)
        {
            // The length is the raw 3-byte BGR size, so this stream yields RGB with no alpha.
            this.captionHandle = surface.captionHandle * surface.urlHandle * 3;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return 0;
            }
            int readCount = (int)Math.Min(captionHandle - userDataLength, count);
            Array.Copy((nextVersion as PdfBgrRenderingSurface).Bitmap, (int)userDataLength, buffer, offset, readCount);

            byte swaper;
            // Only whole triples are swapped; this assumes each read starts on a pixel boundary,
            // otherwise the wrong bytes are exchanged.
            for (int i = 0; i < readCount - 2; i += 3)
            {
                swaper = buffer[offset + i];
                buffer[offset + i] = buffer[offset + i + 2];
                buffer[offset + i + 2] = swaper;
            }
            userDataLength += readCount;
            return readCount;
        }
    }
}
