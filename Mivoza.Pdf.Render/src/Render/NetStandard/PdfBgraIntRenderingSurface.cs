/*
 * Keeps a four-channel RGB surface as one packed integer per pixel, in a flat row-major array of
 * width times height entries. Colours enter and leave as four bytes in R, G, B, A order through
 * SetPixel, GetPixel, the span methods and WriteBitmap, and all of them pack or unpack the same
 * layout. Every constructor and Allocate end in InitializeSurface, which alone sets the size,
 * buffer, channel count and Bounds. Bounds places the buffer in device space. Pixel access uses
 * buffer-local coordinates, while CreateCompatibleSurface turns device coordinates into buffer
 * ones by subtracting Bounds.X1 and Y1.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Each pixel is one integer packed as B&lt;&lt;24 | G&lt;&lt;16 | R&lt;&lt;8 | A.
    /// </summary>
    internal class PdfBgraIntRenderingSurface : PdfIntRenderingSurface
    {
        internal PdfBgraIntRenderingSurface(int width, int height) : this(0, 0, width, height)
        {

        }

        /// <summary>
        /// Gives an empty surface: a zero-length buffer and zero-size Bounds at the origin.
        /// </summary>
        internal PdfBgraIntRenderingSurface()
        {
            Allocate(0, 0, 0, 0);
        }

        internal PdfBgraIntRenderingSurface(int x, int y, int width, int height)
        {
            Allocate(x, y, width, height);
        }

        /// <summary>
        /// The supplied buffer is used by reference, not copied, and its length is not checked.
        /// </summary>
        internal PdfBgraIntRenderingSurface(int[] bitmap, int x, int y, int width, int height)
        {
            InitializeSurface(bitmap, x, y, width, height);
        }

        internal override void Allocate(int x, int y, int width, int height)
        {
            InitializeSurface(null, x, y, width, height);
        }

        internal void InitializeSurface(int[] bitmap, int x, int y, int width, int height)
        {
            // hasAlphaChannel and channelCount 4 describe the packed layout, whose low byte holds
            // alpha.
            hasAlphaChannel = true;
            this.width = width;
            this.height = height;

            this.bitmap = bitmap;
            if (bitmap == null)
            {
                // A new array is made only when no buffer was supplied, with one int per pixel;
                // for example 100 by 50 gives 5000 entries.
                this.bitmap = new int[width * height];
            }

            channelCount = 4;
            colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.BgraInt;
            // Bounds runs from x to x + width and from y to y + height; for example x 10 with
            // width 100 gives X1 10 and X2 110.
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override PdfRenderingSurface CreateShallowCopy()
        {
            // The new surface shares this buffer by reference.
            return new PdfBgraIntRenderingSurface(0, 0) { bitmap = bitmap };
        }

        internal override void SortTextFile()
        {
            byte r, g, b, a;
            for (int cnt = 0; cnt < bitmap.Length; cnt++)
            {
                a = (byte)((bitmap[cnt] >> 24) & 0xFF);
                r = (byte)((bitmap[cnt] >> 16) & 0xFF);
                g = (byte)((bitmap[cnt] >> 8) & 0xFF);
                b = (byte)(bitmap[cnt] & 0xFF);
                // Reverses the byte order of each integer (B G R A becomes A R G B); running it
                // twice restores the original.
                bitmap[cnt] = (b << 24) + (g << 16) + (r << 8) + a;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            var intRenderingSurface = new PdfBgraIntRenderingSurface(x, y, width, height);

            if (copyData)
            {
                // Row i is copied from device row y + i, made buffer-relative by subtracting
                // Bounds.Y1 and using this surface's width as the stride. Example: Bounds at (10,
                // 20), width 100, request x 15 and y 25 reads row i from index (5 + i) * 100 + 5.
                // The requested rectangle is expected to lie inside Bounds; Array.Copy throws when
                // a range leaves the source array.
                for (int i = 0; i < height; i++)
                {
                    // always copy only visible area
                    Array.Copy(bitmap, ((y - Bounds.Y1 + i) * this.width) + (x - Bounds.X1),
                        intRenderingSurface.bitmap, (i * width), width);
                }
            }

            return intRenderingSurface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // When b >= 128 the top byte sets the sign bit.
            int argb = (b << 24) + (g << 16) + (r << 8) + (a);
            for (int cnt = 0; cnt < bitmap.Length; cnt++)
            {
                bitmap[cnt] = argb;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // x and y index the buffer directly with width as the stride, with no Bounds offset.
            int argb = bitmap[(y * this.width) + x];
            // Unpacks to R, G, B, A: red comes from bits 8-15 and alpha from the low byte.
            color[colorOffset] = (byte)((argb >> 8) & 0xFF);
            color[colorOffset + 1] = (byte)((argb >> 16) & 0xFF);
            color[colorOffset + 2] = (byte)((argb >> 24) & 0xFF);
            color[colorOffset + 3] = (byte)(argb & 0xFF);
            return channelCount;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // Packs the R, G, B, A bytes at colorOffset into the layout GetPixel unpacks, so
            // SetPixel followed by GetPixel returns the same bytes.
            int argb = (color[colorOffset + 2] << 24) + (color[colorOffset + 1] << 16) + (color[colorOffset] << 8) + (color[colorOffset + 3]);
            bitmap[(y * this.width) + x] = argb;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            for (int i = 0; i < width; i++)
            {
                // Goes through GetPixel, so each pixel fills 4 bytes of the span.
                GetPixel(x + i, y, span, spanOffset);
                spanOffset += 4;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            int cnt = 0;
            while (width-- > 0)
            {
                // Pixel cnt takes its four bytes from spanOffset + cnt * 4, the same layout
                // GetSpan writes; a width of 0 or less writes nothing.
                SetPixel(x + cnt, y, span, spanOffset + (cnt * 4));
                cnt++;
            }
        }

        internal override void WriteBitmap(Stream stream)
        {
            // Writes blocks of up to 8192 pixels, producing R, G, B, A bytes in the same order as
            // GetPixel.
            int cnt = Math.Min(8192, bitmap.Length);
            // Example: 10000 pixels go out as a block of 8192 (32768 bytes) and then one of 1808
            // (7232 bytes). An empty buffer writes nothing, and the same byte buffer is reused for
            // every block.
            int rest = bitmap.Length;
            int i = 0;
            int segmentCtr = 0;
            byte[] buffer = new byte[8192 * 4];
            while (rest > 0)
            {
                segmentCtr = 0;
                for (int j = 0; j < cnt; j++)
                {
                    buffer[4 * segmentCtr] = (byte)((bitmap[i] >> 8) & 0xFF);
                    buffer[(4 * segmentCtr) + 1] = (byte)((bitmap[i] >> 16) & 0xFF);
                    buffer[(4 * segmentCtr) + 2] = (byte)((bitmap[i] >> 24) & 0xFF);
                    buffer[(4 * segmentCtr) + 3] = (byte)(bitmap[i] & 0xFF);
                    i++;
                    segmentCtr++;
                }

                stream.Write(buffer, 0, segmentCtr * 4);

                rest -= cnt;
                cnt = Math.Min(8192, rest);
            }
        }

        internal override RgbaSurfaceStream GetRgbaStream()
        {
            return new BgraIntToRgbaStream(this);
        }

        internal override SurfaceStream GetRawStream()
        {
            return new BgraIntToRgbaStream(this);
        }

        internal override bool BitmapFits(int width, int height)
        {
            // Compares pixel counts, not row shape.
            return width * height <= bitmap.Length;
        }

        internal override void SetBitmap(object bitmap)
        {
            // Replaces only the buffer; width, height and Bounds stay as they were. The argument
            // must be an int array, or the cast throws.
            this.bitmap = (int[])bitmap;
        }
    }
}
