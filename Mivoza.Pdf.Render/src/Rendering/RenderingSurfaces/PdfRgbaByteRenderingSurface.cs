/*
 * Holds an RGBA image as four bytes per pixel, in R, G, B, A order as Clear writes them. Pixel and
 * span access copy whole 4-byte groups at byte offset 4 * (y * width + x), with no conversion.
 * ConvertFromBgra swaps the red and blue bytes in place, ScaleAlpha multiplies every alpha byte,
 * and SearchSymbol derives a gray plus alpha surface of the same bounds.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	public class PdfRgbaByteRenderingSurface : PdfByteRenderingSurface
	{
		public PdfRgbaByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		public PdfRgbaByteRenderingSurface()
		{
			Allocate(0, 0, 0, 0);
		}

		internal PdfRgbaByteRenderingSurface(int x, int y, int width, int height)
		{
			Allocate(x, y, width, height);
		}

		internal override void Allocate(int x, int y, int width, int height)
		{
			hasAlphaChannel = true;
			base.width = width;
			base.height = height;
			// Four bytes per pixel; Bounds spans from (x, y) to (x + width, y + height).
			bitmap = new byte[width * height * 4];
			base.channelCount = 4;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.RgbaByte;
			Bounds = new BoundingBox(x, y, x + base.width, y + base.height);
		}

		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// The copy is created at 0 by 0 and then handed this surface's array, so both refer to
			// one buffer, while the copy's size and Bounds stay zero.
			return new PdfRgbaByteRenderingSurface(0, 0)
			{
				bitmap = bitmap
			};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			PdfRgbaByteRenderingSurface pdfRgbaByteRenderingSurface = new PdfRgbaByteRenderingSurface(x, y, width, height);
			if (copyData)
			{
				for (int i = 0; i < height; i++)
				{
					// Row i of the new surface comes from byte offset ((y - Bounds.Y1 + i) * width
					// + (x - Bounds.X1)) * 4 of this surface, copied width * 4 bytes at a time.
					Array.Copy(Bitmap, ((y - Bounds.Y1 + i) * base.width + (x - Bounds.X1)) * 4, pdfRgbaByteRenderingSurface.Bitmap, i * width * 4, width * 4);
				}
			}
			return pdfRgbaByteRenderingSurface;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			for (int i = 0; i < Bitmap.Length; i += 4)
			{
				Bitmap[i] = r;
				Bitmap[i + 1] = g;
				Bitmap[i + 2] = b;
				Bitmap[i + 3] = a;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Byte offset of pixel (x, y); for example, width 100 and (3, 2) give 4 * 203 = 812.
			// Here x and y index the array directly and are not shifted by Bounds.
			int num = 4 * (y * base.width + x);
			Array.Copy(Bitmap, num, color, colorOffset, 4);
			return base.channelCount;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int num = 4 * (y * base.width + x);
			Array.Copy(color, colorOffset, Bitmap, num, 4);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int num = 4 * (y * base.width + x);
			Array.Copy(Bitmap, num, span, spanOffset, 4 * width);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int num = 4 * (y * base.width + x);
			Array.Copy(span, spanOffset, Bitmap, num, 4 * width);
		}

		internal override void WriteBitmap(Stream stream)
		{
			stream.Write(Bitmap, 0, base.width * base.height * 4);
		}

		internal override void ScaleAlpha(byte alpha)
		{
			for (int i = 0; i < Bitmap.Length; i += 4)
			{
				// (255 + A * alpha) >> 8 approximates A * alpha / 255; for example, A = 255 and
				// alpha = 128 give 32895 >> 8 = 128. Only the alpha byte changes.
				Bitmap[i + 3] = (byte)(byte.MaxValue + Bitmap[i + 3] * alpha >> 8);
			}
		}

		public override void ConvertFromBgra()
		{
			for (int i = 0; i < Bitmap.Length; i += 4)
			{
				// Swaps bytes 0 and 2 of each pixel, turning B, G, R, A into R, G, B, A; running
				// it twice restores the original.
				byte b = Bitmap[i];
				Bitmap[i] = Bitmap[i + 2];
				Bitmap[i + 2] = b;
			}
		}

		internal override RgbaSurfaceStream GetRgbaStream()
		{
			return new RgbaByteToRgbaStream(this);
		}

		internal override SurfaceStream GetRawStream()
		{
			// Returns the same stream type as GetRgbaStream.
			return new RgbaByteToRgbaStream(this);
		}

		internal override bool BitmapFits(int width, int height)
		{
			return width * height * 4 <= Bitmap.Length;
		}

		internal override void SetBitmap(object data)
		{
			bitmap = (byte[])data;
		}

		internal GrayAlphaRenderingSurface SearchSymbol()
		{
			// The result has this surface's bounds and size, with two bytes per pixel.
			GrayAlphaRenderingSurface queueList = new GrayAlphaRenderingSurface(Bounds.X1, Bounds.Y1, Bounds.Width, Bounds.Height);
			byte[] bitmap = queueList.Bitmap;
			int num = base.width * base.height;
			for (int i = 0; i < num; i++)
			{
				// Gray is 0.299 R + 0.587 G + 0.114 B, truncated by the byte cast; for example,
				// pure red at 255 gives 76. Alpha is copied unchanged.
				bitmap[2 * i] = (byte)(0.299 * (double)(int)Bitmap[4 * i] + 0.587 * (double)(int)Bitmap[4 * i + 1] + 0.114 * (double)(int)Bitmap[4 * i + 2]);
				bitmap[2 * i + 1] = Bitmap[4 * i + 3];
			}
			return queueList;
		}
	}
}
