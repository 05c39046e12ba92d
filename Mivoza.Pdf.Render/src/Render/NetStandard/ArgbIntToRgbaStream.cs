/*
 * Turns a surface of packed int pixels into a byte stream with four bytes per pixel. It takes bits
 * 16, 8, 0 and then 24 of each int, so an int with alpha in its top byte and red, green, blue
 * below it reads out as RGBA. The read cursor is kept in pixelIndex and channelIndex, which Read
 * moves forward in step with position.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal class ArgbIntToRgbaStream : RgbaSurfaceStream
    {
        /// <summary>
        /// Right-shift amount for each output byte in turn; for example 0x80FF4020 gives FF, 40,
        /// 20, 80.
        /// </summary>
        private byte[] shifts; // shifting bits to get rgba
        private int channelIndex;   // byte index within the pixel
        private int pixelIndex;   // pixel index

        internal ArgbIntToRgbaStream(PdfArgbIntRenderingSurface surface) : base(surface) 
        {
            channelIndex = pixelIndex = 0;
            shifts = new byte[] { 16, 8, 0, 24 };
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0L) || (this.position == this.length))
            {
                return 0;
            }

            // Clamped to the bytes left, so a count past the end returns only what remains.
            int readCount = (int)Math.Min(this.length - this.position, count);
            count = readCount;
            var surface = this.sourceSurface as PdfArgbIntRenderingSurface;

            while (count > 0)
            {
                buffer[offset] = (byte)((surface.Bitmap[pixelIndex] >> (shifts[channelIndex])) & 0xFF);
                channelIndex++;
                // After the fourth byte the cursor moves on to the next int, so a read can stop
                // mid-pixel and the next read resumes at the same byte.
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
