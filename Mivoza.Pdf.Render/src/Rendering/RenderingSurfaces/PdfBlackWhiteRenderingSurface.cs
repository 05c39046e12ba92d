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
    /// Black/White rendering surface.
    /// </summary>
    public class PdfBlackWhiteRenderingSurface : PdfByteRenderingSurface
    {
        /// <summary>
        /// Intances of BinarizationFilter class.
        /// </summary>
        private PdfBinarizationFilter binarizationFilter;

        /// <summary>
        /// Initializes new instance of BlackWhiteRenderingSurface.
        /// </summary>
        /// <param name="width">Width of rendering surface.</param>
        /// <param name="height">Height of rendering surface.</param>
        public PdfBlackWhiteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        /// <summary>
        /// Initializes new instance of BlackWhiteRenderingSurface with default width and height.
        /// Render will set appropriate width and height based on PDF page geometry for this instance.
        /// </summary>
        public PdfBlackWhiteRenderingSurface()
        {
            Allocate(0, 0, 0, 0);
        }

        internal PdfBlackWhiteRenderingSurface(int x, int y, int width, int height)
        {
            Allocate(x, y, width, height);
        }

        /// <summary>
        /// Gets or sets filter.
        /// </summary>
        public PdfBinarizationFilter BinarizationFilter
        {
            get
            {
                return binarizationFilter;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("BinarizationFilter");
                }

                binarizationFilter = value;
            }
        }

        internal override void Allocate(int x, int y, int width, int height)
        {
            hasAlphaChannel = false;
            // Each initialisation installs Floyd-Steinberg dithering as the filter, replacing any
            // filter set before.
            binarizationFilter = new PdfFloydSteinbergDitheringFilter();
            this.width = width;
            this.height = height;
            // One bit per pixel with every row rounded up to whole bytes; a width of 10 takes 2
            // bytes per row.
            bitmap = new byte[((width + 7) / 8) * height];
            channelCount = 1;
            colorSpace = new PdfGrayColorSpace();
            type = PdfRenderingSurfaceType.BlackWhite;
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        /// <summary>
        /// Allocates an memory buffer with specified dimensions and copies content of current device.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="copyData"><code>true</code> to copy data; <code>false</code> to not copy.</param>
        /// <returns>Rendering surface with specified dimensions.</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            // The compatible surface has 2 channels and no data is copied from here, whatever
            // copyData says.
            return new NChannelRenderingSurface(x, y, width, height, 2);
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
            // Only pure black clears to 0; any other colour sets all bits to white (255).
            byte color = (r == 0 && b == 0 && g == 0) ? (byte)0 : (byte)255;

            for (int i = 0; i < bitmap.Length; i++)
            {
                // Padding bits at row ends are filled along with the pixels.
                bitmap[i] = color;    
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
            return 0;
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

        }

        internal override void WriteBitmap(Stream stream)
        {
            // Writes the whole buffer, which may be larger than the current size needs.
            stream.Write(bitmap, 0, bitmap.Length);
        }

        internal override RgbaSurfaceStream GetRgbaStream()
        {
            // This surface supplies no such object; callers get null.
            return null;
        }

        internal override SurfaceStream GetRawStream()
        {
            return new BlackWhiteRawStream(this);
        }

        internal override bool BitmapFits(int width, int height)
        {
            // Uses the same padded row size as the allocation.
            return ((width + 7) / 8) * height <= bitmap.Length;
        }

        internal override void SetBitmap(object bitmap)
        {
            this.bitmap = (byte[])bitmap;
        }
    }
}
