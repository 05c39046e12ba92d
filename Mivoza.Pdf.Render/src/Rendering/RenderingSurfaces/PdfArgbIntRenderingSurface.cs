using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents pdf rendering surface formatted as 32-bit ARGB integers.
	/// </summary>
	public class PdfArgbIntRenderingSurface : PdfIntRenderingSurface
	{
		/// <summary>
		/// Creates new pdf rendering surface.
		/// </summary>
		/// <param name="width">Surface width.</param>
		/// <param name="height">Surface height.</param>
		public PdfArgbIntRenderingSurface(int width, int height) : this(0, 0, width, height)
		{

		}

		/// <summary>
		/// Creates empty pdf rendering surface. This constructor can only be used by derived types to manually populate pixels.
		/// </summary>
		public PdfArgbIntRenderingSurface()
		{
			// Produces a 0x0 surface with an empty buffer, so every pixel accessor is out of range
			// until a buffer is supplied.
			Allocate(0, 0, 0, 0);
		}

		internal PdfArgbIntRenderingSurface(int x, int y, int width, int height)
		{
			Allocate(x, y, width, height);
		}

		/// <summary>
		/// Creates pdf rendering surface based on provided bitmap.
		/// </summary>
		/// <param name="bitmap">Bitmap to use as surface.</param>
		/// <param name="x">The X position of the crop area of the input bitmap.</param>
		/// <param name="y">The Y position of the crop area of the input bitmap.</param>
		/// <param name="width">The width of the crop area of the input bitmap.</param>
		/// <param name="height">The height of the crop area of the input bitmap.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfArgbIntRenderingSurface(int[] bitmap, int x, int y, int width, int height)
		{
			InitializeSurface(bitmap, x, y, width, height);
		}

		internal override void Allocate(int x, int y, int width, int height)
		{
			// A fresh zeroed buffer, so every pixel starts as 0 (transparent black).
			InitializeSurface(new int[width * height], x, y, width, height);
		}

		internal void InitializeSurface(int[] bitmap, int x, int y, int width, int height)
		{
			hasAlphaChannel = true;
			this.width = width;
			this.height = height;

            // A null bitmap falls back to a new zeroed buffer of width * height; a supplied one is
            // used as is, not copied, and its length is not checked.
            if (bitmap == null)
            {
                this.bitmap = new int[width * height];
            }
            else
            {
                this.bitmap = bitmap;
            }
            
			channelCount = 4;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.ArgbInt;
			// Bounds place the surface in parent coordinates; pixel indexing inside the buffer is
			// always relative to (0, 0).
			Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
		}

		/// <summary>
		/// The new surface shares this buffer rather than copying it, so writes to either show in
		/// both until one is given another buffer.
		/// </summary>
		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// must be copy
			return new PdfArgbIntRenderingSurface(0, 0) {bitmap = bitmap};
		}

		internal override void ScaleAlpha(byte alpha)
		{
			byte bitmapAlpha = 0;
			for (int i = 0; i < bitmap.Length; i++)
			{
				// Each pixel is packed as A<<24 | R<<16 | G<<8 | B; the shift brings alpha to the
				// low byte and the cast drops the sign bits.
				bitmapAlpha = (byte)(bitmap[i] >> 24);
				// Scales alpha by alpha/255 using a shift by 8 in place of a division; for example
				// 200 * 128 = 25600, + 255 = 25855, >> 8 = 100.
				bitmapAlpha = (byte)(((255 + bitmapAlpha*alpha) >> 8));
				// The low 24 bits of colour are kept unchanged, so colour is not premultiplied by
				// the new alpha.
				bitmap[i] = ((bitmapAlpha << 24) + (bitmap[i] & 0xFFFFFF));
			}
		}

		/// <summary>
		/// Creates compatible rendering surface of the same type holding requested surface size.
		/// </summary>
		/// <param name="x">The X position of the area of the input surface.</param>
		/// <param name="y">The Y position of the area of the input surface.</param>
		/// <param name="width">The width of the requested surface.</param>
		/// <param name="height">The height of the requested surface.</param>
		/// <param name="copyData">If true, surface data will also be copied.</param>
		/// <returns>Compatible surface created.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			var arbIntRenderingSurface = new PdfArgbIntRenderingSurface(x, y, width, height);

			if (copyData)
			{
				// Copying only happens when this buffer is at least as large as the new one;
				// otherwise the new surface stays zeroed.
				if (bitmap.Length >= arbIntRenderingSurface.Bitmap.Length)
				{
					// Source rows are offset by the new area's position relative to this surface's
					// Bounds; for example with Bounds.X1 = 10 and x = 15, copying starts 5 pixels
					// into each row.
					for (int i = 0; i < height; i++)
					{
						// always copy only visible area
						Array.Copy(bitmap, ((y - Bounds.Y1 + i) * this.width) + (x - Bounds.X1),
						arbIntRenderingSurface.bitmap, (i * width), width);
					}
				}
			}

			return arbIntRenderingSurface;
		}

		/// <summary>
		/// Fills the whole surface against single color.
		/// </summary>
		/// <param name="r">Red component of the color.</param>
		/// <param name="g">Green component of the color.</param>
		/// <param name="b">Blue component of the color.</param>
		/// <param name="a">Alpha channel of the color.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// When a >= 128 the shifted alpha sets the sign bit, which is expected for packed
			// ARGB.
			int argb = (a << 24) + (r << 16) + (g << 8) + (b);
			for (int cnt = 0; cnt < bitmap.Length; cnt++)
			{
				bitmap[cnt] = argb;
			}
		}
 
		/// <summary>
		/// Gets color of the surface pixel.
		/// </summary>
		/// <param name="x">The X position of the pixel.</param>
		/// <param name="y">The Y position of the pixel.</param>
		/// <param name="color">The byte array where color will be copied, variable should have length at least [colorOffset + ColorChannelCount].</param>
		/// <param name="colorOffset">The offset index on the color parameter from where copy should start.</param>
		/// <returns>Number of copied color channels.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// The caller receives channels in R, G, B, A order, while the packed integer holds
			// them as A, R, G, B.
			int argb = bitmap[(y * this.width) + x];
			color[colorOffset] = (byte)((argb >> 16) & 0xFF);
			color[colorOffset + 1] = (byte)((argb >> 8) & 0xFF);
			color[colorOffset + 2] = (byte)(argb & 0xFF);
			color[colorOffset + 3] = (byte)((argb >> 24) & 0xFF);
			return channelCount;
		}

		/// <summary>
		/// Sets surface pixel color.
		/// </summary>
		/// <param name="x">The X position of the pixel.</param>
		/// <param name="y">The Y position of the pixel.</param>
		/// <param name="color">The byte array containing color definition, array should have constant length.</param>
		/// <param name="colorOffset">The offset index on the color parameter from where copy should start.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Expects the same R, G, B, A byte order that GetPixel writes.
			int argb = (color[colorOffset + 3] << 24) + (color[colorOffset] << 16) + (color[colorOffset + 1] << 8) + (color[colorOffset + 2]);
			bitmap[(y * this.width) + x] = argb;
		}

		/// <summary>
		/// Gets color of the pixels horizontal line.
		/// </summary>
		/// <param name="x">The X position of the line (left edge).</param>
		/// <param name="y">The Y position of the line.</param>
		/// <param name="width">Horizontal line width.</param>
		/// <param name="span">The byte array where colors will be copied, variable should have length at least [spanOffset + (width * ColorChannelCount)].</param>
		/// <param name="spanOffset">The offset index on the span parameter from where copy should start.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			for (int i = 0; i < width; i++)
			{
				int argb = bitmap[(y * this.width) + x + i];
				span[spanOffset] = (byte)((argb >> 16) & 0xFF);
				span[spanOffset + 1] = (byte)((argb >> 8) & 0xFF);
				span[spanOffset + 2] = (byte)(argb & 0xFF);
				span[spanOffset + 3] = (byte)((argb >> 24) & 0xFF);
				spanOffset += 4;
			}
		}

		/// <summary>
		/// Sets surface pixel colors along horizontal line.
		/// </summary>
		/// <param name="x">The X position of the line (left edge).</param>
		/// <param name="y">The Y position of the line.</param>
		/// <param name="width">Horizontal line width.</param>
		/// <param name="span">The byte array containing colors, array should have length at least [spanOffset + (width * ColorChannelCount)].</param>
		/// <param name="spanOffset">The offset index on the span parameter from where copy should start.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int cnt = 0;
			while (width-- > 0)
			{
				// The span is read 4 bytes per pixel, so callers must pack spans at 4 bytes per
				// pixel.
				SetPixel(x + cnt, y, span, spanOffset + (cnt * 4));
				cnt++;
			}
		}

		internal override void WriteBitmap(Stream stream)
		{
			// Pixels are written in blocks of up to 8192, so the byte buffer needs 8192 * 4 bytes;
			// the last block is shorter.
			int cnt = Math.Min(8192, bitmap.Length);
			int rest = bitmap.Length;
			int i = 0;
			int segmentCtr = 0;
			// Bytes go to the stream in R, G, B, A order for each pixel, with no header.
			byte[] buffer = new byte[8192 * 4];
			while (rest > 0)
			{
				segmentCtr = 0;
				for (int j = 0; j < cnt; j++)
				{
					buffer[4 * segmentCtr] = (byte)((bitmap[i] >> 16) & 0xFF);
					buffer[(4 * segmentCtr) + 1] = (byte)((bitmap[i] >> 8) & 0xFF);
					buffer[(4 * segmentCtr) + 2] = (byte)(bitmap[i] & 0xFF);
					buffer[(4 * segmentCtr) + 3] = (byte)((bitmap[i] >> 24) & 0xFF);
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
            return new ArgbIntToRgbaStream(this);
        }

		internal override SurfaceStream GetRawStream()
		{
			return new ArgbIntToRgbaStream(this);
		}

		internal override bool BitmapFits(int width, int height)
		{
			// Compares pixel counts and ignores the shape, so a 2x8 request fits a buffer that was
			// allocated as 4x4.
			return width * height <= bitmap.Length;
		}

		internal override void SetBitmap(object bitmap)
		{
			// The cast throws InvalidCastException for anything other than int[]; width and height
			// are left unchanged.
			this.bitmap = (int[])bitmap;
		}
	}
}
