using System;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class GrayAlphaRenderingSurface : PdfByteRenderingSurface
	{
        internal GrayAlphaRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
            this.hasAlphaChannel = true;
        }

        /// <summary>
        /// Initializes new instance of gray surface with alpha channel.
        /// Render will set appropriate width and height based on PDF page geometry for this instance.
        /// </summary>
        internal GrayAlphaRenderingSurface()
        {
            Allocate(0, 0, 0, 0);
        }

        internal GrayAlphaRenderingSurface(int x, int y, int width, int height)
            : base()
        {
            Allocate(x, y, width, height);
        }

        internal override void Allocate(int x, int y, int width, int height)
        {
            this.width = width;
            this.height = height;
            // Two bytes per pixel: grey first, then alpha.
            bitmap = new byte[width * height * 2];
            channelCount = 2;
            colorSpace = new Graphics.PdfGrayColorSpace();
            // Reports the same type as the 8-bit grey surface although each pixel carries an alpha
            // byte.
            type = PdfRenderingSurfaceType.Gray8;
            Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
        }

        internal override SurfacePainter CreatePainter(byte[] data)
		{
			return new GrayAlphaSurfacePainter(this, data);
		}

		internal override void DetachDatabase(int color)
		{
			// replace the gray value of every pixel that is not fully transparent with the color passed.
			byte r = (byte)((color >> 16) & 0xff); // red
			byte g = (byte)((color >> 8) & 0xff); // green
			byte b = (byte)(color & 0xff); // blue
			// The grey value is the average of the three colour bytes; 0xFF8040 gives
			// (255+128+64)/3 = 149.
			byte c = (byte)((r + g + b) / 3.0);
			for (int i = 0; i < this.width*this.height*2; i+=2)
			{
				// Fully transparent pixels keep their grey value.
				if (this.bitmap[i + 1] != 0)
				{
					this.bitmap[i] = c;
				}
			}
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
			GrayAlphaRenderingSurface mcf = new GrayAlphaRenderingSurface(x, y, width, height);

			if (copyData == true)
			{
				for (int i = 0; i < height; i++)
				{
                    // Rows copy directly because both surfaces use the same 2-byte layout; offsets
                    // are in page coordinates relative to Bounds.
                    Array.Copy(bitmap, ((y - Bounds.Y1 + i) * this.width + (x - Bounds.X1)) * 2, mcf.bitmap, i*width*2, width*2);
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
            byte c = (byte)((r + g + b) / 3.0);
            for (int i = 0; i < bitmap.Length; i+=2)
            {
                bitmap[i] = c;
                // Clearing sets alpha too, so a 0 alpha leaves the whole surface transparent.
                bitmap[i + 1] = a;
            }
		}

		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// Shares the buffer with the published surface.
			return new GrayAlphaRenderingSurface(0, 0) { bitmap = this.bitmap };
		}

		internal override void WriteBitmap(Stream stream)
		{
			// Writes width*height bytes, which is half of the 2-byte-per-pixel data.
			stream.Write(bitmap, 0, this.width * this.height);
		}

		internal override bool BitmapFits(int width, int height)
		{
			// Any buffer of at least two bytes per pixel can be reused.
			return bitmap.Length >= width * height * 2;
		}
	}
}
