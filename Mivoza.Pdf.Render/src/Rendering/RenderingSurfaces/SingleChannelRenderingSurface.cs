/*
 * Stores one byte per pixel in a single gray channel with no alpha, and pixel and span access copy
 * bytes directly at index y * width + x. Bounds records the surface's placement at (x, y).
 * CreateCompatibleSurface subtracts Bounds.X1 and Bounds.Y1 to find the region to copy.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SingleChannelRenderingSurface : PdfByteRenderingSurface
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SingleChannelRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SingleChannelRenderingSurface(int x, int y, int width, int height)
		{
			base.width = width;
			base.height = height;
			// width * height bytes for one channel; Bounds ends at (x + width, y + height).
			bitmap = new byte[width * height];
			base.channelCount = 1;
			colorSpace = new PdfGrayColorSpace();
			Bounds = new BoundingBox(x, y, x + base.width, y + base.height);
		}

		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// The copy is created at 0 by 0 and then takes this surface's array, so both refer to
			// one pixel buffer, while the copy's width, height and Bounds stay zero.
			return new SingleChannelRenderingSurface(0, 0)
			{
				bitmap = bitmap
			};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			SingleChannelRenderingSurface singleChannelRenderingSurface = new SingleChannelRenderingSurface(x, y, width, height);
			if (copyData)
			{
				for (int i = 0; i < height; i++)
				{
					// Row i copies width bytes starting at index (y - Bounds.Y1 + i) * width + (x
					// - Bounds.X1). For example, with Bounds at (10, 10), x = 12 and y = 15 start
					// row 0 at 5 * width + 2.
					Array.Copy(Bitmap, (y - Bounds.Y1 + i) * base.width + (x - Bounds.X1), singleChannelRenderingSurface.Bitmap, i * width, width);
				}
			}
			return singleChannelRenderingSurface;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// Takes the mean of r, g and b using integer division and ignores alpha; for example,
			// (10, 20, 31) gives 20.
			byte b2 = (byte)(((int)r + g + b) / 3);
			for (int i = 0; i < Bitmap.Length; i++)
			{
				Bitmap[i] = b2;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			color[colorOffset] = Bitmap[y * base.width + x];
			return base.channelCount;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			Bitmap[y * base.width + x] = color[colorOffset];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			// Copies width bytes straight across, since span and bitmap share the same
			// one-byte-per-pixel layout.
			Array.Copy(Bitmap, y * base.width + x, span, spanOffset, width);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			Array.Copy(span, spanOffset, Bitmap, y * base.width + x, width);
		}

		internal override void WriteBitmap(Stream stream)
		{
			// Writes the whole array, which may be longer than width * height after SetBitmap
			// installs a larger buffer.
			stream.Write(Bitmap, 0, Bitmap.Length);
		}

		internal override bool BitmapFits(int width, int height)
		{
			return width * height <= Bitmap.Length;
		}

		internal override void SetBitmap(object data)
		{
			bitmap = (byte[])data;
		}
	}
}
