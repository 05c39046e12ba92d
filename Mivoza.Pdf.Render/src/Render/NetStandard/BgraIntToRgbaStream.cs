/*
 * Turns packed int pixels into four output bytes each, using the same pixelIndex and channelIndex
 * cursor as ArgbIntToRgbaStream but with a different byte order. The cursor is kept apart from
 * position, and Read moves both forward together.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class BgraIntToRgbaStream : RgbaSurfaceStream
    {
        private byte[] shifts; // shifting bits to get rgba
        private int channelIndex;   // byte index within the pixel
        private int pixelIndex;   // pixel index

        internal BgraIntToRgbaStream(PdfBgraIntRenderingSurface surface) : base(surface) 
        {
            channelIndex = pixelIndex = 0;
            // Bits 8, 16, 24 and then 0 of each int; for example 0x11223344 gives 33, 22, 11, 44.
            shifts = new byte[] { 8, 16, 24, 0 };
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }

            int readCount = (int)Math.Min(this.length - this.position, count);
            count = readCount;
            var surface = this.sourceSurface as PdfBgraIntRenderingSurface;

            while (count > 0)
            {
                buffer[offset] = (byte)((surface.Bitmap[pixelIndex] >> (shifts[channelIndex])) & 0xFF);
                channelIndex++;
                if (channelIndex == 4)
                {
                    channelIndex = 0;
                    pixelIndex++;
                }
                count--;
                offset++;
            }
            this.position += readCount;
            return readCount;
        }
    }
}
