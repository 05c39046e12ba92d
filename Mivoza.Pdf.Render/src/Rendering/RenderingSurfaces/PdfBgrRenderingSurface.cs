using System;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Imaging;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>
    /// Bgr (24-bit) rendering surface.
    /// </summary>
    public class PdfBgrRenderingSurface : PdfByteRenderingSurface
    {
        /// <summary>
        /// Initializes new instance of BgrRenderingSurface.
        /// </summary>
        /// <param name="width">Width of rendering surface.</param>
        /// <param name="height">Height of rendering surface.</param>
        public PdfBgrRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
            // The constructor chain has already run InitializeSurface, so the flag is set after
            // the buffer exists and stays false for this 3-byte-per-pixel format.
            hasAlphaChannel = false;
        }

        /// <summary>
        /// Initializes new instance of BgrRenderingSurface with default width and height.
        /// Render will set appropriate width and height based on PDF page geometry for this instance.
        /// </summary>
        public PdfBgrRenderingSurface()
        {
            Allocate(0, 0, 0, 0);
        }

        internal PdfBgrRenderingSurface(int x, int y, int width, int height)
        {
            Allocate(x, y, width, height);
        }

        internal override void Allocate(int x, int y, int width, int height)
        {
            this.width = width;
            this.height = height;
            // Three bytes per pixel, stored B, G, R, with no row padding; a 10x2 surface holds 60
            // bytes.
            bitmap = new byte[width * height * 3];
            // Callers exchange colours through 4-byte arrays (R, G, B, alpha), so the channel
            // count reports 4 even though the buffer stores 3 bytes per pixel.
            channelCount = 4;
            colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.BgrByte;
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override PdfRenderingSurface CreateShallowCopy()
        {
            // The published surface shares this buffer instead of copying it, so writes through
            // either surface are seen by both.
            return new PdfBgrRenderingSurface(0, 0) { bitmap = this.bitmap };
        }

        internal override SurfacePainter CreatePainter(byte[] data)
        {
            return new ThreeByteSurfacePainter(this, data);
        }

        internal override void ResolveMemory()
        {
            byte b;
            int i = 0;
            // Swaps bytes 0 and 2 of every pixel, turning B,G,R into R,G,B and back; running it
            // twice restores the original order.
            for (; i < bitmap.Length; i += 3)
            {
                b = bitmap[i];
                bitmap[i] = bitmap[i + 2];
                bitmap[i + 2] = b;
            }
        }

        /// <summary>
        /// Allocates memory for MCF (Multichannel file) object having same dimensions and format as original surface.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="copyData"><b>true</b> if data should be copied from this instance; otherwise <b>false</b>.</param>
        /// <returns>Instance of MCF Rendering Surface.</returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            // The region is copied into a 4-byte-per-pixel surface so that later drawing has an
            // alpha byte to work with.
            PdfBgraByteRenderingSurface mcf = new PdfBgraByteRenderingSurface(x, y, width, height);

            if (copyData)
            {
                int targetPos = 0;
                int sourcePos = 0;
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        // The source index uses this surface's width and assumes x and y lie
                        // inside it; a region reaching past the right edge wraps onto the next
                        // row.
                        sourcePos = 3 * ((i + y) * this.width + (j + x));
                        targetPos = 4 * (i * width + j);
                        mcf.Bitmap[targetPos] = bitmap[sourcePos];
                        mcf.Bitmap[targetPos + 1] = bitmap[sourcePos + 1];
                        mcf.Bitmap[targetPos + 2] = bitmap[sourcePos + 2];
                        // Pixels copied from this surface are always fully opaque.
                        mcf.Bitmap[targetPos + 3] = 255;
                    }
                }
            }
            return mcf;
        }

        /// <summary>
        /// Clear rectangle on rendering surface with specified color.
        /// </summary>
        /// <param name="r">Red.</param>
        /// <param name="g">Green.</param>
        /// <param name="b">Blue.</param>
        /// <param name="a">Alpha.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // Alpha is ignored because the buffer has no alpha byte; the colour is written in
            // B,G,R order.
            for (int i = 0; i < bitmap.Length; i += 3)
            {
                bitmap[i] = b;
                bitmap[i + 1] = g;
                bitmap[i + 2] = r;
            }
        }

        /// <summary>
        /// Gets pixel's color. 4 byte array is used for color components.
        /// </summary>
        /// <param name="x">Position X</param>
        /// <param name="y">Position Y</param>
        /// <param name="color">Byte array reference to put color, Must be at least length of channelCount, color is written as CMYK/BGR/Gray</param>
        /// <param name="colorOffset">Offset in the byte array.</param>
        /// <returns>Pixel's depth.</returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int pos = 3 * (y * this.width + x);
            // Returns R, G, B and alpha, so the caller's array needs room for four bytes from
            // colorOffset.
            color[colorOffset] = bitmap[pos + 2];
            color[colorOffset + 1] = bitmap[pos + 1];
            color[colorOffset + 2] = bitmap[pos];
            color[colorOffset + 3] = 255;
            return channelCount;
        }

        /// <summary>
        /// Sets pixels color.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y Position.</param>
        /// <param name="color">Color.</param>
        /// <param name="colorOffset">Offset to color.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int pos = 3 * (y * this.width + x);
            // The incoming colour is read as R,G,B and stored reversed; its fourth byte is not
            // used.
            bitmap[pos] = color[colorOffset + 2];
            bitmap[pos + 1] = color[colorOffset + 1];
            bitmap[pos + 2] = color[colorOffset];
        }

        /// <summary>
        /// Gets array of pixels colors.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="width">Width.</param>
        /// <param name="span">Array where to put pixels.</param>
        /// <param name="spanOffset">Offset in the array where to put pixels.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // The span is read from one row only, and width must not run past the end of that row.
            int pos = 3 * (y * this.width + x);
            for (int i = 0; i < width; i++)
            {
                // Each pixel takes four bytes in the span against three in the buffer, hence the
                // different steps.
                span[spanOffset] = bitmap[pos + 2];
                span[spanOffset + 1] = bitmap[pos + 1];
                span[spanOffset + 2] = bitmap[pos];
                span[spanOffset + 3] = 255;
                spanOffset += 4;
                pos += 3;
            }

        }

        /// <summary>
        /// Sets pixels colors.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="width">Width.</param>
        /// <param name="span">Array where to get pixels from.</param>
        /// <param name="spanOffset">Offset in the array where to get pixels from.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            int pos = 3 * (y * this.width + x);
            while (width-- > 0)
            {
                bitmap[pos] = span[spanOffset + 2];
                bitmap[pos + 1] = span[spanOffset + 1];
                bitmap[pos + 2] = span[spanOffset];
                spanOffset += 4;
                pos += 3;
            }
        }

        internal override void WriteBitmap(Stream stream)
        {
            // Writes width*height*3 bytes even if a reused buffer is larger.
            stream.Write(bitmap, 0, this.width * this.height * 3);
        }

        internal override RgbaSurfaceStream GetRgbaStream()
        {
            return new BgrToRgbaStream(this);
        }

        internal override SurfaceStream GetRawStream()
        {
            return new BgrToRgbStream(this);
        }

        internal override bool BitmapFits(int width, int height)
        {
            // A buffer larger than needed passes this check, so a surface can reuse a buffer from
            // a bigger page.
            return width * height * 3 <= bitmap.Length;
        }

        internal override void SetBitmap(object bitmap)
        {
            this.bitmap = (byte[])bitmap;
        }
    }
}
