/*
 * Stores a page image as three bytes per pixel, row by row, while giving callers four-byte pixels:
 * reads add an alpha of 255 and writes drop the fourth byte. Every constructor runs Allocate,
 * which sets the size and origin and a fresh zeroed buffer. CreateShallowCopy shares that buffer
 * with the copy. CreateCompatibleSurface returns an RGBA byte surface, optionally filled from part
 * of this one, and export goes through RgbToRgbaStream, RgbRawStream or WriteBitmap.
 */
using System;
using System.IO;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Graphics;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>
    /// Implements rgb rendering surface.
    /// </summary>
    public class PdfRgbRenderingSurface: PdfByteRenderingSurface
    {
        /// <summary>
        /// Creates rendering surface.
        /// </summary>
        /// <param name="width">width of rendering surface</param>
        /// <param name="height">height of rendering surface</param>
        public PdfRgbRenderingSurface(int width, int height) : this(0, 0, width, height) 
        {
            // A bool field already defaults to false, so the other constructors leave it false
            // too.
            hasAlphaChannel = false;
        }

        /// <summary>
        /// Creates default rendering surface.
        /// </summary>
        public PdfRgbRenderingSurface()
        {
            // A zero-size allocation gives an empty bitmap and Bounds of (0, 0, 0, 0).
            this.Allocate(0, 0, 0, 0);
        }
        /// <summary>
        /// Creates rendering surface.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="width">width of rendering surface</param>
        /// <param name="height">height of rendering surface</param>
        internal PdfRgbRenderingSurface(int x, int y, int width, int height)
        {
            this.Allocate(x, y, width, height);
        }

        internal override void Allocate(int x, int y, int width, int height)
        {
            this.width = width;
            this.height = height;
            // The new array is zeroed and replaces any earlier one, so resizing discards the old
            // pixels.
            this.bitmap = new byte[width * height * 3];
            // channelCount is 4, which matches the pixels GetPixel returns and the span stride.
            // The stored data uses 3 bytes per pixel, as WriteBitmap and BitmapFits assume.
            this.channelCount = 4;
            this.colorSpace = new PdfRgbColorSpace();
            this.type = PdfRenderingSurfaceType.RgbByte;
            // Bounds are taken from the origin plus the size; Allocate(5, 7, 10, 4) gives (5, 7,
            // 15, 11).
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override PdfRenderingSurface CreateShallowCopy()
        {
            // The zero-size constructor allocates an empty array, which this bitmap then replaces.
            // The copy and this surface therefore share one pixel array, and writes through either
            // one show in both.
            return new PdfRgbRenderingSurface(0, 0) { bitmap = this.bitmap };
        }

        internal override SurfacePainter CreatePainter(byte[] data)
        {
            return new ThreeByteSurfacePainter(this, data);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            // The result is an RGBA byte surface, not an RGB one, so it has an alpha channel.
            var newSurface = new PdfRgbaByteRenderingSurface(x, y, width, height);
            if (copyData)
            {
                int destIndex = 0;
                int srcIndex = 0;
                for (int row = 0; row < height; row++)
                {
                    for (int col = 0; col < width; col++)
                    {
                        // x and y index this bitmap from its own top-left corner, not from Bounds.
                        // For x = 2 and y = 1 on a surface 10 wide, the first pixel reads srcIndex
                        // 36.
                        srcIndex = 3 * ((row + y) * this.width + (col + x));
                        destIndex = 4 * (row * width + col);
                        newSurface.Bitmap[destIndex] = this.bitmap[srcIndex];
                        newSurface.Bitmap[destIndex + 1] = this.bitmap[srcIndex + 1];
                        newSurface.Bitmap[destIndex + 2] = this.bitmap[srcIndex + 2];
                        // Copied pixels are made fully opaque.
                        newSurface.Bitmap[destIndex + 3] = 255;
                    }
                }
            }
            return newSurface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // Steps 3 bytes per pixel; a is ignored because no alpha is stored.
            for (int i = 0; i < this.bitmap.Length; i += 3)
            {
                bitmap[i] = r;
                bitmap[i + 1] = g;
                bitmap[i + 2] = b;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // No range check; color needs 4 bytes free at colorOffset, and the return value 4 is
            // the number written.
            var bitmapIndex = 3 * (y * this.width + x);
            Array.Copy(this.bitmap, bitmapIndex, color, colorOffset, 3);
            color[colorOffset + 3] = 255;
            return this.channelCount;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            var bitmapIndex = 3 * (y * this.width + x);
            // Only the first three bytes of color are stored; the fourth is ignored.
            Array.Copy(color, colorOffset, this.bitmap, bitmapIndex, 3);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // Pixels are read one after another from the linear index, so a width past the end of
            // a row goes on into the next row. The span needs 4 * width bytes.
            var spanIndex = 3 * (y * this.width + x);
            for (int i = 0; i < width; i++)
            {
                Array.Copy(this.bitmap, spanIndex, span, spanOffset, 3);
                span[spanOffset + 3] = 255;
                spanIndex += 3;
                spanOffset += 4;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // Input pixels are 4 bytes apart; the fourth byte of each is skipped.
            var spanIndex = 3 * (y * this.width + x);
            for (int i = 0; i < width; i++)
            {
                Array.Copy(span, spanOffset, this.bitmap, spanIndex, 3);
                spanOffset += 4;
                spanIndex += 3;
            }
        }

        internal override void WriteBitmap(Stream stream)
        {
            // Writes bare RGB bytes, width * height * 3 of them, with no header.
            stream.Write(this.bitmap, 0, this.width * this.height * 3);
        }

        internal override RgbaSurfaceStream GetRgbaStream()
        {
            return new RgbToRgbaStream(this);
        }

        internal override SurfaceStream GetRawStream()
        {
            return new RgbRawStream(this);
        }

        internal override bool BitmapFits(int width, int height)
        {
            // Compares against the current array length, so a larger array fits smaller sizes; 10
            // by 10 needs 300 bytes.
            return (width * height * 3) <= this.bitmap.Length;
        }

        internal override void SetBitmap(Object data)
        {
            // Only the array is swapped; width, height and Bounds are left to the caller, as
            // GrowTo does after calling this. A non-byte[] argument throws InvalidCastException.
            bitmap = (byte[])data;
        }
    }
}
