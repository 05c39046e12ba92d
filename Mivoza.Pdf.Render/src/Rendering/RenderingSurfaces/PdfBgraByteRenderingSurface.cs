using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents pdf rendering surface holding bytes formatted as BGRA.
	/// </summary>
	public class PdfBgraByteRenderingSurface : PdfByteRenderingSurface
	{
		/// <summary>
		/// Creates new pdf rendering surface.
		/// </summary>
		/// <param name="width">Surface width</param>
		/// <param name="height">Surface height</param>
		public PdfBgraByteRenderingSurface(int width, int height) : this(0, 0, width, height)
		{

		}

		/// <summary>
		/// Creates empty pdf rendering surface. This constructor can only be used by derived types to manually populate pixels.
		/// </summary>
		public PdfBgraByteRenderingSurface()
		{
			Allocate(0, 0, 0, 0);
		}

		internal PdfBgraByteRenderingSurface(int x, int y, int width, int height)
		{
			Allocate(x, y, width, height);
		}

		internal override void Allocate(int x, int y, int width, int height)
		{
			hasAlphaChannel = true;
			channelCount = 4;
			this.width = width;
			this.height = height;
			// Buffer bytes are stored B, G, R, A for each pixel.
			bitmap = new byte[width * height * 4];
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.BgraByte;
			Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
		}

		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// The new surface shares this buffer by reference; it is not copied.
			return new PdfBgraByteRenderingSurface(0, 0) {bitmap = bitmap};
		}

		internal override void ResolveMemory()
		{
			byte temp;
			// Exchanges bytes 0 and 2 of each pixel in place, so running it twice restores the
			// original order.
			for (int i = 0; i < bitmap.Length; i += 4)
			{
				temp = bitmap[i];
				bitmap[i] = bitmap[i + 2];
				bitmap[i + 2] = temp;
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
			var pdfBgraByteRenderingSurface = new PdfBgraByteRenderingSurface(x, y, width, height);

			if (copyData)
			{
				for (int i = 0; i < height; i++)
				{
					// always copy only visible area
					Array.Copy(bitmap,
						(((y - Bounds.Y1 + i) * this.width) + (x - Bounds.X1))*4,
						pdfBgraByteRenderingSurface.bitmap,
						i * width*4,
						width * 4);
				}
			}

			return pdfBgraByteRenderingSurface;	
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
			for (int cn = 0; cn < bitmap.Length; cn += 4)
			{
				// Stored as B, G, R, A, while callers pass and read R, G, B, A.
				bitmap[cn] = b;
				bitmap[cn+1] = g;
				bitmap[cn+2] = r;
				bitmap[cn+3] = a;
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
			int pos = 4 * ((y * this.width) + x);
			// Converts from stored BGRA to RGBA for the caller.
			color[colorOffset] = bitmap[pos + 2];
			color[colorOffset + 1] = bitmap[pos + 1];
			color[colorOffset + 2] = bitmap[pos];
			color[colorOffset + 3] = bitmap[pos + 3];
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
			int pos = 4 * ((y * this.width) + x);
			// Converts the caller's RGBA to stored BGRA.
			bitmap[pos] = color[colorOffset + 2];
			bitmap[pos + 1] = color[colorOffset + 1];
			bitmap[pos + 2] = color[colorOffset];
			bitmap[pos + 3] = color[colorOffset + 3];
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
			int firstPixelInRow =  4 * ((y * this.width) + x);
			for (int i = 0; i < width; i++)
			{
				span[spanOffset] = bitmap[firstPixelInRow + 2];
				span[spanOffset + 1] = bitmap[firstPixelInRow + 1];
				span[spanOffset + 2] = bitmap[firstPixelInRow];
				span[spanOffset + 3] = bitmap[firstPixelInRow + 3];
				spanOffset += 4;
				firstPixelInRow += 4;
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
			int firstPixelInRow = 4 * ((y * this.width) + x);
			while (width-- > 0)
			{
				bitmap[firstPixelInRow] = span[spanOffset + 2];
				bitmap[firstPixelInRow + 1] = span[spanOffset + 1];
				bitmap[firstPixelInRow + 2] = span[spanOffset];
				bitmap[firstPixelInRow + 3] = span[spanOffset + 3];
				spanOffset += 4;
				firstPixelInRow += 4;
			}
		}

		internal override void WriteBitmap(Stream stream)
		{
			int pos = 0;
			// A single row buffer is reused for every row, so the output is converted to RGBA row
			// by row, using memory of one row only.
			byte[] temp = new byte[4 * this.width];
			for (int row = 0; row < this.height; row++)
			{
				pos = 4 * row * this.width;
				for (int col = 0; col < this.width; col++)
				{
					temp[4 * col] = bitmap[pos + 2];
					temp[4 * col + 1] = bitmap[pos + 1];
					temp[4 * col + 2] = bitmap[pos];
					temp[4 * col + 3] = bitmap[pos + 3];
					pos += 4;
				}
				stream.Write(temp, 0, temp.Length);
			}
		}

	    internal override RgbaSurfaceStream GetRgbaStream()
	    {
	        return new BgraByteToRgbaStream(this);
	    }

		internal override SurfaceStream GetRawStream()
		{
			return new BgraByteToRgbaStream(this);
		}

		internal override bool BitmapFits(int width, int height)
		{
			return width * height * 4 <= bitmap.Length;
		}

		internal override void SetBitmap(object bitmap)
		{
			this.bitmap = (byte[])bitmap;
		}
	}
}
