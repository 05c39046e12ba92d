/*
 * Holds an 8-bit grayscale raster with one byte per pixel, stored row by row, placed in page
 * coordinates by Bounds. Every constructor goes through Allocate, which sizes the buffer and sets
 * the format fields. Besides clearing, writing and handing out painters and streams, the class has
 * region helpers: Crop and Expand move pixels between surfaces with different bounds, and Multiply
 * combines two surfaces pixel by pixel over an area. Index arithmetic turns page coordinates into
 * buffer offsets by subtracting Bounds.X1 and Bounds.Y1 and using the surface width as the row
 * stride.
 */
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
    /// Gray 8-bit rendering surface. Used for grayscale rendering.
    /// </summary>
    public class PdfGray8RenderingSurface : PdfByteRenderingSurface
    {
        /// <summary>
        /// Initializes new instance of PdfRenderingSurfaceGray8 class.
        /// Render will set appropriate width and height based on PDF page geometry for this instance.
        /// </summary>
        public PdfGray8RenderingSurface()
        {
            Allocate(0, 0, 0, 0);
        }


        /// <summary>
        /// Initializes new instance of PdfRenderingSurfaceGray8 class.
        /// </summary>
        /// <param name="width">Device width.</param>
        /// <param name="height">Device height.</param>
        public PdfGray8RenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
            hasAlphaChannel = false;
        }

        internal PdfGray8RenderingSurface(int x, int y, int width, int height)
            : base()
        {
            Allocate(x, y, width, height);
        }

        internal override void Allocate(int x, int y, int width, int height)
        {
            this.width = width;
            this.height = height;
            // There is no row padding, so a 100 by 50 surface takes 5000 bytes, and a zero width
            // or height gives an empty buffer.
            bitmap = new byte[width * height];
            channelCount = 1;
            colorSpace = new PdfGrayColorSpace();
            type = PdfRenderingSurfaceType.Gray8;
            // Bounds may start away from the origin; every method below subtracts X1 and Y1 to
            // reach buffer offsets.
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override SurfacePainter CreatePainter(byte[] mask)
        {
            return new Gray8SurfacePainter(this, mask);
        }

        internal override void DetachDatabase(int color)
        {
        }

        internal override void RemoveConfig()
        {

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
            // The result is a two-channel gray plus alpha surface, not another Gray8 surface, so
            // each pixel takes two bytes in it.
            GrayAlphaRenderingSurface mcf = new GrayAlphaRenderingSurface(x, y, width, height);

            if (copyData)
            {
                byte[] mcfBuf = mcf.Bitmap;
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        // With Bounds at (10, 20), width 100 and a request at (15, 25), row i and
                        // column j read source byte (5 + i) * 100 + 5 + j and write target byte 2
                        // * (i * width + j).
                        mcfBuf[2 * (i * width + j)] = bitmap[(y - Bounds.Y1 + i) * this.width + (x - Bounds.X1) + j];
                        // Copied pixels become fully opaque because this surface has no alpha of
                        // its own.
                        mcfBuf[2 * (i * width + j) + 1] = 255;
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
            // The gray level is the integer average of the three components, so (255, 0, 0) gives
            // 85; the alpha argument is not used.
            byte c = (byte)((r + g + b) / 3);
            for (int i = 0; i < bitmap.Length; i++)
            {
                bitmap[i] = c;
            }
        }

        internal override bool BitmapFits(int width, int height)
        {
            return bitmap.Length >= width * height;
        }

        internal override PdfRenderingSurface CreateShallowCopy()
        {
            // The copy shares this pixel buffer by reference, while its own width, height and
            // bounds stay at zero.
            return new PdfGray8RenderingSurface(0, 0) { bitmap = this.bitmap };
        }

        internal override void WriteBitmap(Stream stream)
        {
            stream.Write(bitmap, 0, this.width * this.height);
        }

        internal override RgbaSurfaceStream GetRgbaStream()
        {
            return new Gray8ToRgbaStream(this);
        }

        internal override SurfaceStream GetRawStream()
        {
            return new Gray8RawStream(this);
        }

        /// <summary>
        /// The requested area must lie inside Bounds, because rows are read from this buffer
        /// without range checks.
        /// </summary>
        internal PdfGray8RenderingSurface Crop(BoundingBox area)
        {

            if (area.X1 == Bounds.X1)
            {
                if (area.Y1 == Bounds.Y1 && area.X2 == Bounds.X2 && area.Y2 == Bounds.Y2)
                {
                    // When the area equals Bounds the same instance comes back, so writes to the
                    // result also change this surface.
                    return this;
                }
            }


            PdfGray8RenderingSurface rs = new PdfGray8RenderingSurface(area.Width, area.Height);
            // The constructor places the new surface at the origin; replacing Bounds with the area
            // keeps later offset arithmetic in page coordinates.
            rs.Bounds = area;
            int h = area.Height;
            int w = area.Width;
            int y0 = area.Y1 - Bounds.Y1;
            for (int i = 0; i < h; i++)
            {
                // Each row starts at (i + y0) * Bounds.Width plus the horizontal offset of the
                // area inside Bounds, and w bytes are copied.
                Buffer.BlockCopy(bitmap, (i + y0) * Bounds.Width + area.X1 - Bounds.X1, rs.bitmap, i * w, w);
            }
            return rs;
        }

        /// <summary>
        /// The area must enclose Bounds, since this surface is written whole into the new buffer.
        /// </summary>
        internal PdfGray8RenderingSurface Expand(BoundingBox area)
        {
            if (area.X1 == Bounds.X1)
            {
                if (area.Y1 == Bounds.Y1 && area.X2 == Bounds.X2 && area.Y2 == Bounds.Y2)
                {
                    return this;
                }
            }

            PdfGray8RenderingSurface rs = new PdfGray8RenderingSurface(area.Width, area.Height);
            rs.Bounds = area;
            for (int i = 0; i < rs.bitmap.Length; i++)
            {
                // Pixels of the new surface that this surface does not cover are left white.
                rs.bitmap[i] = 255;
            }
            int w0 = Bounds.Width;
            int h0 = Bounds.Height;
            int offset;
            for (int i = 0; i < h0; i++)
            {
                // With Bounds at (10, 20), the area at (0, 0) and width 200, row i lands at 20 *
                // 200 + 10 + i * 200.
                offset = (Bounds.Y1 - rs.Bounds.Y1) * rs.width + (Bounds.X1 - rs.Bounds.X1) + i * rs.width;
                Buffer.BlockCopy(bitmap, i * w0, rs.Bitmap, offset, w0);
            }

            return rs;
        }

        internal PdfGray8RenderingSurface Multiply(PdfGray8RenderingSurface source, BoundingBox area)
        {
            PdfGray8RenderingSurface bmp2 = new PdfGray8RenderingSurface(Bounds.Width, Bounds.Height);
            bmp2.Bounds = Bounds;
            // Pixels outside the area keep this surface's values, since only the area is rewritten
            // below.
            Buffer.BlockCopy(bitmap, 0, bmp2.bitmap, 0, bmp2.bitmap.Length);
            return Multiply(source, bmp2, area);
        }

        /// <summary>
        /// The target is indexed with this surface's width and offsets, so it must share this
        /// surface's bounds and layout.
        /// </summary>
        internal PdfGray8RenderingSurface Multiply(PdfGray8RenderingSurface source, PdfGray8RenderingSurface target, BoundingBox area)
        {
            int h = area.Height;
            int w = area.Width;
            int x0 = area.X1 - Bounds.X1;
            int y0 = area.Y1 - Bounds.Y1;
            int w1 = Bounds.Width;
            int xmod = area.X1 - source.Bounds.X1;
            int ymod = area.Y1 - source.Bounds.Y1;
            int w2 = source.Width;

            int y1;
            int x1;
            int y2;
            int x2;
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    y1 = i + ymod;
                    x1 = j + xmod;
                    y2 = i + y0;
                    x2 = j + x0;

                    // Zero on either side gives zero, and 255 on one side passes the other value
                    // through unchanged.
                    if (this.bitmap[y2 * w1 + x2] == 0 || source.bitmap[y1 * w2 + x1] == 0)
                    {
                        target.Bitmap[y2 * w1 + x2] = 0;
                    }
                    else if (this.bitmap[y2 * w1 + x2] == 255)
                    {
                        target.Bitmap[y2 * w1 + x2] = source.bitmap[y1 * w2 + x1];
                    }
                    else if (source.bitmap[y1 * w2 + x1] == 255)
                    {
                        target.Bitmap[y2 * w1 + x2] = this.bitmap[y2 * w1 + x2];
                    }
                    else
                    {
                        // Other pairs are multiplied and scaled by 256 with a 255 bias, so 128 and
                        // 128 give (255 + 16384) >> 8 = 64.
                        target.Bitmap[y2 * w1 + x2] = (byte)((255 + this.bitmap[y2 * w1 + x2] * source.bitmap[y1 * w2 + x1]) >> 8);
                    }
                }
            }
            return target;
        }
    }
}
