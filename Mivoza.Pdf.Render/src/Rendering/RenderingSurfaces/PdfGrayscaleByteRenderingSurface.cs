/*
 * Stores an 8-bit gray image as one byte per pixel in rows of width bytes, yet presents it to
 * callers as two channels, gray plus alpha. Reads return the stored gray with an alpha of 255, and
 * writes keep only the gray byte. Bounds places the bitmap at (x, y) in page space, and the region
 * methods subtract Bounds.X1 and Bounds.Y1 to turn page coordinates into array offsets. SearchView
 * cuts a rectangle out as a new surface, and ClearGroup multiplies two overlapping surfaces into a
 * new one.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	public class PdfGrayscaleByteRenderingSurface : PdfByteRenderingSurface
	{
		public PdfGrayscaleByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
			// This runs after the chained constructor has already called Allocate.
			hasAlphaChannel = false;
		}

		public PdfGrayscaleByteRenderingSurface()
		{
			Allocate(0, 0, 0, 0);
		}

		internal PdfGrayscaleByteRenderingSurface(int x, int y, int width, int height)
		{
			Allocate(x, y, width, height);
		}

		internal override void Allocate(int x, int y, int width, int height)
		{
			base.width = width;
			base.height = height;
			// One byte per pixel, even though channelCount below is 2; the second channel exists
			// only in the values that are read out.
			bitmap = new byte[width * height];
			base.channelCount = 2;
			base.colorSpace = new PdfGrayColorSpace();
			base.type = PdfRenderingSurfaceType.Gray8;
			Bounds = new BoundingBox(x, y, x + base.width, y + base.height);
		}

		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// The new surface starts at 0 by 0 and then takes this surface's array, so both refer
			// to one pixel buffer, while the copy's size and Bounds stay zero.
			return new PdfGrayscaleByteRenderingSurface(0, 0)
			{
				bitmap = bitmap
			};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			// The result has two channels per pixel: byte 0 is gray and byte 1 is alpha, fixed at
			// 255. The source row is (y - Bounds.Y1 + i) times this surface's width; for example,
			// with Bounds.Y1 = 10 and y = 12, i = 0 reads source row 2.
			NChannelRenderingSurface nChannelRenderingSurface = new NChannelRenderingSurface(x, y, width, height, 2);
			if (copyData)
			{
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++)
					{
						nChannelRenderingSurface.Bitmap[(i * width + j) * 2] = Bitmap[(y - Bounds.Y1 + i) * base.width + x - Bounds.X1 + j];
						nChannelRenderingSurface.Bitmap[(i * width + j) * 2 + 1] = byte.MaxValue;
					}
				}
			}
			return nChannelRenderingSurface;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// Averages r, g and b using integer division and ignores a; for example, (255, 0, 0)
			// fills every byte with 85.
			byte b2 = (byte)(((int)r + g + b) / 3);
			for (int i = 0; i < Bitmap.Length; i++)
			{
				Bitmap[i] = b2;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Writes two bytes into color, gray followed by 255, which matches the channel count
			// of 2 that is returned.
			color[colorOffset] = Bitmap[y * base.width + x];
			color[colorOffset + 1] = byte.MaxValue;
			return base.channelCount;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Only the gray byte is stored; color[colorOffset + 1] is never read.
			Bitmap[y * base.width + x] = color[colorOffset];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			for (int i = 0; i < width; i++)
			{
				// Each pixel expands to gray plus an opaque alpha, so spanOffset advances by 2
				// while the bitmap index advances by 1.
				span[spanOffset] = Bitmap[y * base.width + x + i];
				span[spanOffset + 1] = byte.MaxValue;
				spanOffset += 2;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			// span is interleaved as gray and alpha, so spanOffset moves by 2 and every alpha byte
			// is skipped.
			for (int i = 0; i < width; i++)
			{
				Bitmap[y * base.width + x + i] = span[spanOffset];
				spanOffset += 2;
			}
		}

		internal override void WriteBitmap(Stream stream)
		{
			// Writes only the gray plane, width * height bytes, with no alpha.
			stream.Write(Bitmap, 0, base.width * base.height);
		}

		internal override RgbaSurfaceStream GetRgbaStream()
		{
			return new GrayscaleByteToRgbaStream(this);
		}

		internal override SurfaceStream GetRawStream()
		{
			return new GrayscaleByteRawStream(this);
		}

		internal override bool BitmapFits(int width, int height)
		{
			return width * height <= Bitmap.Length;
		}

		internal override void SetBitmap(object data)
		{
			bitmap = (byte[])data;
		}

		internal PdfGrayscaleByteRenderingSurface SearchView(BoundingBox aabb)
		{
			// A box equal to Bounds returns this surface itself rather than a copy, so writes to
			// the result also change this surface.
			if (aabb.X1 == Bounds.X1 && aabb.Y1 == Bounds.Y1 && aabb.X2 == Bounds.X2 && aabb.Y2 == Bounds.Y2)
			{
				return this;
			}
			PdfGrayscaleByteRenderingSurface pdfGrayscaleByteRenderingSurface = new PdfGrayscaleByteRenderingSurface(aabb.X1, aabb.Y1, aabb.Width, aabb.Height)
			{
				hasAlphaChannel = false
			};
			int height = aabb.Height;
			int width = aabb.Width;
			int num = aabb.Y1 - Bounds.Y1;
			for (int i = 0; i < height; i++)
			{
				// Each row is copied using Bounds.Width as the source stride, starting at column
				// aabb.X1 - Bounds.X1 of row i + (aabb.Y1 - Bounds.Y1). Offsets that fall outside
				// either array make Buffer.BlockCopy throw.
				Buffer.BlockCopy(Bitmap, (i + num) * Bounds.Width + aabb.X1 - Bounds.X1, pdfGrayscaleByteRenderingSurface.Bitmap, i * width, width);
			}
			return pdfGrayscaleByteRenderingSurface;
		}

		/// <summary>
		/// Builds a surface covering bounds in which each pixel combines this surface's value with
		/// source's value at the same page point. Each input is read through its own Bounds offset
		/// and row width.
		/// </summary>
		internal PdfGrayscaleByteRenderingSurface ClearGroup(PdfGrayscaleByteRenderingSurface source, BoundingBox bounds)
		{
			int height = bounds.Height;
			int width = bounds.Width;
			PdfGrayscaleByteRenderingSurface pdfGrayscaleByteRenderingSurface = new PdfGrayscaleByteRenderingSurface(bounds.X1, bounds.Y1, width, height)
			{
				hasAlphaChannel = false
			};
			int num = bounds.X1 - Bounds.X1;
			int num2 = bounds.Y1 - Bounds.Y1;
			int width2 = Bounds.Width;
			int num3 = bounds.X1 - source.Bounds.X1;
			int num4 = bounds.Y1 - source.Bounds.Y1;
			int width3 = source.Width;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					int num5 = i + num4;
					int num6 = j + num3;
					int num7 = i + num2;
					int num8 = j + num;
					// A zero in either input gives 0, and 255 in one input passes the other
					// through unchanged. Otherwise (255 + a * b) >> 8 approximates a * b / 255;
					// for example, 128 and 128 give (255 + 16384) >> 8 = 64.
					if (Bitmap[num7 * width2 + num8] == 0 || source.Bitmap[num5 * width3 + num6] == 0)
					{
						pdfGrayscaleByteRenderingSurface.Bitmap[i * width + j] = 0;
					}
					else if (Bitmap[num7 * width2 + num8] == byte.MaxValue)
					{
						pdfGrayscaleByteRenderingSurface.Bitmap[i * width + j] = source.Bitmap[num5 * width3 + num6];
					}
					else if (source.Bitmap[num5 * width3 + num6] == byte.MaxValue)
					{
						pdfGrayscaleByteRenderingSurface.Bitmap[i * width + j] = Bitmap[num7 * width2 + num8];
					}
					else
					{
						pdfGrayscaleByteRenderingSurface.Bitmap[i * width + j] = (byte)(byte.MaxValue + Bitmap[num7 * width2 + num8] * source.Bitmap[num5 * width3 + num6] >> 8);
					}
				}
			}
			return pdfGrayscaleByteRenderingSurface;
		}
	}
}
