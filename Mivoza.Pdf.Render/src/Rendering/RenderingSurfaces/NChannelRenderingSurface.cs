using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents pdf rendering surface containing arbitrary byte color channel count.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class NChannelRenderingSurface : PdfByteRenderingSurface
	{
		/// <summary>
		/// Creates new pdf rendering surface with given arbitrary number of color channels.
		/// </summary>
		/// <param name="width">Surface width.</param>
		/// <param name="height">Surface height.</param>
		/// <param name="channelCount">Surface channel count.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public NChannelRenderingSurface(int width, int height, int channelCount) : this(0,0,width, height, channelCount)
		{

		}

		/// <summary>
		/// Creates new pdf rendering surface with given arbitrary number of color channels.
		/// </summary>
		/// <param name="x">X position of target surface.</param>
		/// <param name="y">Y position of target surface.</param>
		/// <param name="width">Surface width.</param>
		/// <param name="height">Surface height.</param>
		/// <param name="channelCount">Surface channel count.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public NChannelRenderingSurface(int x, int y, int width, int height, int channelCount)
		{
			this.width = width;
			this.height = height;
			// Pixels are interleaved: channelCount bytes for each pixel, stored row after row.
			bitmap = new byte[width * height * channelCount];
			this.channelCount = channelCount;

			// Five channels mean CMYK plus alpha and two mean gray plus alpha; other counts leave
			// the colour space unset.
			if (channelCount == 5)
			{
				colorSpace = new PdfCmykColorSpace();
			}

			if (channelCount == 2)
			{
				colorSpace = new PdfGrayColorSpace();
			}

			Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
		}

		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// A 0x0 surface that takes over this buffer by reference, with the same channelCount.
			return new NChannelRenderingSurface(0,0,channelCount) {bitmap = bitmap};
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
			var nChannelRenderingSurface = new NChannelRenderingSurface(x, y, width, height, channelCount);

			if (copyData)
			{
				for (int cnt = 0; cnt < height; cnt++)
				{
					// always copy only visible area
					Array.Copy(bitmap,
						(((y - Bounds.Y1 + cnt) * this.width) + (x - Bounds.X1)) * channelCount,
						nChannelRenderingSurface.bitmap,
						cnt * width * channelCount,
						width * channelCount);
				}
			}

			return nChannelRenderingSurface;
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
			// no cmyk yet
			byte colorComponent = (byte)((r + g + b) / 3);
			// Every byte gets the RGB average, except the alpha bytes of a gray plus alpha surface,
			// which get a; for example (255, 0, 0) fills every colour byte with 85.
			for (var i = 0; i < bitmap.Length; i++)
			{
				bitmap[i] = (channelCount == 2 && i % 2 == 1) ? a : colorComponent;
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
			int pixelOffset = ((y * this.width) + x) * channelCount;

			// Copies bytes in the order they are stored, with no reordering of channels.
			Array.Copy(bitmap, pixelOffset, color, colorOffset, channelCount);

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
			int pixelOffset = ((y * this.width) + x) * channelCount;

		    Array.Copy(color, colorOffset, bitmap, pixelOffset, channelCount);
		}

		/// <summary>
		/// Gets color of the pixels horizontal line.
		/// </summary>
		/// <param name="x">The X position of the line (left edge).</param>
		/// <param name="y">The Y position of the line.</param>
		/// <param name="width">Horizontal line width.</param>
		/// <param name="span">The byte array where colors will be copied, variable should have length at least [spanOffset].</param>
		/// <param name="spanOffset">The offset index on the span parameter from where copy should start.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int pixelOffset = ((y * this.width) + x) * channelCount;
			// One Array.Copy per row; a width that runs past the end of the row wraps into the
			// next row.
			Array.Copy(bitmap, pixelOffset, span, spanOffset, width * channelCount);
		}

		/// <summary>
		/// Sets surface pixel colors along horizontal line.
		/// </summary>
		/// <param name="x">The X position of the line (left edge).</param>
		/// <param name="y">The Y position of the line.</param>
		/// <param name="width">Horizontal line width.</param>
		/// <param name="span">The byte array containing colors, array should have constant length.</param>
		/// <param name="spanOffset">The offset index on the span parameter from where copy should start.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int pixelOffset = ((y * this.width) + x) * channelCount;
			Array.Copy(span, spanOffset, bitmap, pixelOffset, width * channelCount);
		}

		internal override void WriteBitmap(Stream stream)
		{
			// Writes the raw interleaved bytes with no header.
			stream.Write(bitmap, 0, bitmap.Length);
		}

		internal override bool BitmapFits(int width, int height)
		{
			// Compares sizes in bytes, using this surface's channel count.
			return width * height * channelCount <= bitmap.Length;
		}

		internal override void SetBitmap(object bitmap)
		{
			this.bitmap = (byte[])bitmap;
		}
	}
}
