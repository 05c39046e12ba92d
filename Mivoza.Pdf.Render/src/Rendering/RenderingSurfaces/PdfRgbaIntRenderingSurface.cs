/*
 * Holds RGBA pixels packed as one int each. GetPixel, SetPixel and the span methods move channel 0
 * to and from the lowest 8 bits and channel 3 to and from the highest. Every constructor and
 * Allocate end in RebuildTreeNode, which sets size, color space, type and Bounds and can adopt an
 * array from the caller. WriteBitmap serialises the ints as bytes, lowest byte first, in blocks of
 * at most 8192 pixels.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	public class PdfRgbaIntRenderingSurface : PdfIntRenderingSurface
	{
		public PdfRgbaIntRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		public PdfRgbaIntRenderingSurface()
		{
			Allocate(0, 0, 0, 0);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRgbaIntRenderingSurface(int[] bitmap, int x, int y, int width, int height)
		{
			// The given array becomes the pixel storage; if it is null, RebuildTreeNode allocates
			// width * height ints instead.
			RebuildTreeNode(bitmap, x, y, width, height);
		}

		internal PdfRgbaIntRenderingSurface(int x, int y, int width, int height)
		{
			Allocate(x, y, width, height);
		}

		internal override void Allocate(int x, int y, int width, int height)
		{
			RebuildTreeNode(new int[width * height], x, y, width, height);
		}

		internal void RebuildTreeNode(int[] pixels, int x, int y, int width, int height)
		{
			hasAlphaChannel = true;
			base.width = width;
			base.height = height;
			// The caller's array is used as the storage, and its length is not checked against
			// width * height here.
			bitmap = pixels;
			if (pixels == null)
			{
				bitmap = new int[width * height];
			}
			base.channelCount = 4;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.RgbaInt;
			Bounds = new BoundingBox(x, y, x + base.width, y + base.height);
		}

		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// Starts at 0 by 0 and then takes this surface's array, so both surfaces refer to one
			// buffer, while the copy's size and Bounds stay zero.
			return new PdfRgbaIntRenderingSurface(0, 0)
			{
				bitmap = bitmap
			};
		}

		/// <summary>
		/// Rotates each int left by 8 bits, moving the top byte to the bottom; for example,
		/// 0xAABBCCDD becomes 0xBBCCDDAA. The additions act like bitwise OR because the shifted
		/// bytes never overlap.
		/// </summary>
		internal override void SortTextFile()
		{
			for (int i = 0; i < Bitmap.Length; i++)
			{
				byte b = (byte)((Bitmap[i] >> 24) & 0xFF);
				byte b2 = (byte)((Bitmap[i] >> 16) & 0xFF);
				byte b3 = (byte)((Bitmap[i] >> 8) & 0xFF);
				byte b4 = (byte)(Bitmap[i] & 0xFF);
				Bitmap[i] = (b2 << 24) + (b3 << 16) + (b4 << 8) + b;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			PdfRgbaIntRenderingSurface pdfRgbaIntRenderingSurface = new PdfRgbaIntRenderingSurface(x, y, width, height);
			if (copyData)
			{
				for (int i = 0; i < height; i++)
				{
					// Each row copies width ints, starting at index (y - Bounds.Y1 + i) * width +
					// (x - Bounds.X1) of this surface.
					Array.Copy(Bitmap, (y - Bounds.Y1 + i) * base.width + (x - Bounds.X1), pdfRgbaIntRenderingSurface.Bitmap, i * width, width);
				}
			}
			return pdfRgbaIntRenderingSurface;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// Packs r into the top byte and a into the lowest; for example, (1, 2, 3, 4) gives
			// 0x01020304.
			int num = (r << 24) + (g << 16) + (b << 8) + a;
			for (int i = 0; i < Bitmap.Length; i++)
			{
				Bitmap[i] = num;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int num = Bitmap[y * base.width + x];
			// color[colorOffset] receives the lowest byte and color[colorOffset + 3] the highest;
			// SetPixel packs them back in the same order.
			color[colorOffset] = (byte)(num & 0xFF);
			color[colorOffset + 1] = (byte)((num >> 8) & 0xFF);
			color[colorOffset + 2] = (byte)((num >> 16) & 0xFF);
			color[colorOffset + 3] = (byte)((num >> 24) & 0xFF);
			return base.channelCount;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int num = (color[colorOffset + 3] << 24) + (color[colorOffset + 2] << 16) + (color[colorOffset + 1] << 8) + color[colorOffset];
			Bitmap[y * base.width + x] = num;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int num = 0;
			for (int i = 0; i < width; i++)
			{
				num = Bitmap[y * base.width + x + i];
				span[spanOffset] = (byte)(num & 0xFF);
				span[spanOffset + 1] = (byte)((num >> 8) & 0xFF);
				span[spanOffset + 2] = (byte)((num >> 16) & 0xFF);
				span[spanOffset + 3] = (byte)((num >> 24) & 0xFF);
				spanOffset += 4;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int num = 0;
			int num2 = 0;
			// The post-decrement runs the body exactly width times. num counts the pixel index
			// along the row while spanOffset moves 4 bytes per pixel.
			while (width-- > 0)
			{
				num2 = (span[spanOffset + 3] << 24) + (span[spanOffset + 2] << 16) + (span[spanOffset + 1] << 8) + span[spanOffset];
				Bitmap[y * base.width + x + num] = num2;
				num++;
				spanOffset += 4;
			}
		}

		internal override void WriteBitmap(Stream stream)
		{
			// Converts at most 8192 ints per pass into a 32768-byte buffer (8192 * 4) and writes
			// only the filled part; for example, 10000 pixels are written as 8192 and then 1808
			// ints. An empty bitmap skips the loop and writes nothing.
			int num = Math.Min(8192, Bitmap.Length);
			int num2 = Bitmap.Length;
			int num3 = 0;
			int num4 = 0;
			byte[] array = new byte[32768];
			while (num2 > 0)
			{
				num4 = 0;
				for (int i = 0; i < num; i++)
				{
					array[4 * num4] = (byte)(Bitmap[num3] & 0xFF);
					array[4 * num4 + 1] = (byte)((Bitmap[num3] >> 8) & 0xFF);
					array[4 * num4 + 2] = (byte)((Bitmap[num3] >> 16) & 0xFF);
					array[4 * num4 + 3] = (byte)((Bitmap[num3] >> 24) & 0xFF);
					num3++;
					num4++;
				}
				stream.Write(array, 0, num4 * 4);
				num2 -= num;
				num = Math.Min(8192, num2);
			}
		}

		internal override RgbaSurfaceStream GetRgbaStream()
		{
			return new RgbaIntToRgbaStream(this);
		}

		internal override SurfaceStream GetRawStream()
		{
			// Returns the same stream type as GetRgbaStream.
			return new RgbaIntToRgbaStream(this);
		}

		internal override bool BitmapFits(int width, int height)
		{
			// Compares pixel counts directly, since each int holds one whole pixel.
			return width * height <= Bitmap.Length;
		}

		internal override void SetBitmap(object data)
		{
			bitmap = (int[])data;
		}
	}
}
