using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class GrayscaleByteToRgbaStream : RgbaSurfaceStream
    {
        internal GrayscaleByteToRgbaStream(PdfGrayscaleByteRenderingSurface surface) : base(surface) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((captionHandle == 0L) || (userDataLength == captionHandle))
            {
                return 0;
            }

            int readCount = (int)Math.Min(captionHandle - userDataLength, count);
            count = readCount;
            PdfGrayscaleByteRenderingSurface surface = nextVersion as PdfGrayscaleByteRenderingSurface;

            while (count > 0)
            {
                // Each gray byte is repeated into R, G and B with opaque alpha; output position 12
                // reads gray pixel 3.
                buffer[offset] = (userDataLength % 4 == 3) ? (byte)255 : surface.Bitmap[userDataLength / 4];

                userDataLength++;
                count--;
                offset++;
            }

            return readCount;
        }
    }
}
