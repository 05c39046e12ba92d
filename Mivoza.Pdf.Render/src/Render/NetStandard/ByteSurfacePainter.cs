/*
 * Paints rasterised output into byte-array surfaces, with one painter for each destination layout:
 * 4 bytes per pixel, 2-byte gray plus alpha, gray addressed by pixel index, and 3 bytes per pixel.
 * Each painter owns a line buffer that holds one run of pixels. It passes that buffer to the
 * inherited blender, along with a destination offset computed relative to the surface Bounds.
 * PaintSpans blends the fill colour that the constructor preloaded into the buffer. PaintColors
 * first unpacks a run of packed int colours into the buffer. PaintSurface blends another byte
 * surface one row at a time. LineSegmentPool recycles LineSegment nodes so that repeated rounds of
 * segment building reuse the same objects.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Paints a surface stored as 4 bytes per pixel; the line buffer and any source surface given
	/// to PaintSurface use the same 4-byte stride.
	/// </summary>
	internal class ByteSurfacePainter : SurfacePainter
	{
		private PdfByteRenderingSurface surface;
		/// <summary>
		/// PaintSpans and PaintColors both read this buffer from index 0, and PaintColors
		/// overwrites its first length pixels, replacing the preloaded fill colour in that region.
		/// </summary>
		private byte[] lineBuffer;
		private const int LineBufferPixels = 32768;

		internal ByteSurfacePainter(PdfByteRenderingSurface surface, byte[] fillColor)
		{
			this.surface = surface;
			// 131072 bytes is LineBufferPixels times 4, so a single span or colour run can cover
			// at most 32768 pixels of this buffer.
			this.lineBuffer = new byte[131072];
			// With a null fillColor the buffer stays all zero; otherwise the first 4 bytes of
			// fillColor are repeated into every pixel slot.
			if (fillColor != null)
			{
				for (int i = 0; i < LineBufferPixels; i++)
				{
					Buffer.BlockCopy(fillColor, 0, this.lineBuffer, i*4, 4);
				}
			}
		}

		/// <summary>
		/// Every span in the row is blended from the start of the line buffer, so all spans get the
		/// same preloaded colour, each weighted by its own slice of the shared coverage array.
		/// </summary>
		internal override void PaintSpans(Scanline spans)
		{
			int y = spans.GetRow();
			// Spans are read from items[1] through items[GetSpanCount()] inclusive; items[0] is
			// not painted by this loop.
			for (int i = spans.GetSpanCount(), count = 1; count <= i; count++)
			{
				ScanlineSpan span = spans.items[count];
				// The destination byte offset is the pixel index relative to Bounds, times 4: with
				// X1 = 10, Y1 = 20 and width 100, a span at x = 15 on row 22 starts at (2 * 100 +
				// 5) * 4 = 820.
				blender.Blend(surface.Bitmap, ((y - surface.Bounds.Y1) * surface.width + (span.x - surface.Bounds.X1)) * 4, span.length, lineBuffer, 0, spans.coverage, span.coverageOffset);
			}
		}

		internal override void PaintColors(int x, int y, int length, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
		{
			// Bits 24 to 31 of each packed int go to buffer byte 3, and bits 16 to 23, 8 to 15 and
			// 0 to 7 go to bytes 0, 1 and 2, so 0x80FF4020 is staged as FF 40 20 80.
			for (int count = 0; count < length; count++)
			{
				this.lineBuffer[4 * count + 3] = (byte)((colors[colorOffset + count] >> 24) & 0xFF);
				this.lineBuffer[4 * count] = (byte)((colors[colorOffset + count] >> 16) & 0xFF);
				this.lineBuffer[4 * count + 1] = (byte)((colors[colorOffset + count] >> 8) & 0xFF);
				this.lineBuffer[4 * count + 2] = (byte)((colors[colorOffset + count]) & 0xFF);
			}
			// Colours are written from buffer index 0, so the buffer offset passed on is 0 as
			// well.
			blender.Blend(this.surface.Bitmap, ((y - this.surface.Bounds.Y1) * this.surface.width + (x - this.surface.Bounds.X1)) * 4, length, this.lineBuffer, 0, coverage, coverageOffset);
		}

		internal override void PaintSurface(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, byte[] mask, int maskOffset)
		{
			// The as cast gives null for any source that is not a PdfByteRenderingSurface, and the
			// Bitmap access then throws.
			byte[] bitmap = (source as PdfByteRenderingSurface).Bitmap;

			int newUsedLineXOffset = sourceX;
			int newUsedLineYOffset = source.width;
			// Without a mask, one row of 255s as wide as the source is built and both mask offset
			// terms are zeroed, so every copied row reuses that same row from index 0.
			if (mask == null)
			{
				maskOffset = 0;
				newUsedLineXOffset = 0;
				newUsedLineYOffset = 0;

				mask = new byte[source.width];
				for (int count = 0; count < source.width; count++)
				{
					mask[count] = 255;
				}
			}

			for (int i = 0; i < height; i++)
			{
				// With a caller mask, row i reads it from i * source.width + sourceX, so the mask
				// is laid out with the source width and its rows are counted from the first copied
				// row rather than from sourceY.
				blender.Blend(this.surface.Bitmap, ((i + destY - this.surface.Bounds.Y1) * this.surface.width + (destX - this.surface.Bounds.X1)) * 4, width, bitmap, ((i + sourceY - source.Bounds.Y1) * source.width + sourceX) * 4, mask, i * newUsedLineYOffset + newUsedLineXOffset);
			}
		}
	}

	/// <summary>
	/// Paints a surface stored as 2 bytes per pixel, gray then alpha; the line buffer and any
	/// source surface use the same 2-byte stride.
	/// </summary>
	internal class GrayAlphaSurfacePainter : SurfacePainter
	{
		private PdfByteRenderingSurface surface;
		private byte[] lineBuffer;
		private const int LineBufferPixels = 16384;

		internal GrayAlphaSurfacePainter(PdfByteRenderingSurface surface, byte[] fillColor)
		{
			this.surface = surface;
			this.lineBuffer = new byte[32768];
			if (fillColor != null)
			{
				// Gray is the truncated mean of the first three fillColor bytes, so 200, 100, 0
				// gives 100, and fillColor[3] is copied as alpha; 16384 pixels of 2 bytes fill the
				// 32768-byte buffer exactly.
				byte gray = (byte)((fillColor[0] + fillColor[1] + fillColor[2]) / 3);
				for (int i = 0; i < LineBufferPixels; i++)
				{
					this.lineBuffer[2 * i] = gray;
					this.lineBuffer[2 * i + 1] = fillColor[3];
				}
			}
		}

		internal override void PaintSpans(Scanline spans)
		{
			int y = spans.GetRow();

			int num_elements = spans.GetSpanCount();

			int i = 1;
			// The first span is fetched before the count is tested, and each pass fetches the next
			// item only after blending the current one.
			ScanlineSpan span = spans.items[i];
			while (i <= num_elements)
			{
				blender.BlendGrayAlpha(surface.Bitmap, ((y - surface.Bounds.Y1) * surface.width + (span.x - surface.Bounds.X1)) * 2, span.length, lineBuffer, 0, spans.coverage, span.coverageOffset);
				span = spans.items[++i];
			}
		}

		internal override void PaintColors(int x, int y, int length, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
		{
			{
				byte red, green, blue, alpha;
				for (int currentGroup = 0; currentGroup < length; currentGroup++)
				{
					alpha = (byte)((colors[colorOffset + currentGroup] >> 24) & 0xFF);
					red = (byte)((colors[colorOffset + currentGroup] >> 16) & 0xFF);
					green = (byte)((colors[colorOffset + currentGroup] >> 8) & 0xFF);
					blue = (byte)((colors[colorOffset + currentGroup]) & 0xFF);

					// For example, 0xFF306090 gives (48 + 96 + 144) / 3 = 96 for gray and 255 for
					// alpha.
					this.lineBuffer[2 * currentGroup] = (byte)((red + green + blue) / 3);
					this.lineBuffer[2 * currentGroup + 1] = alpha;
				}
			}
			// The destination offset uses 2 bytes per pixel, while the staged run always starts at
			// buffer index 0.
			blender.BlendGrayAlpha(this.surface.Bitmap, ((y - this.surface.Bounds.Y1) * this.surface.width + (x - this.surface.Bounds.X1)) * 2, length, this.lineBuffer, 0, coverage, coverageOffset);
		}

		internal override void PaintSurface(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, byte[] mask, int maskOffset)
		{
			byte[] bitmap = (source as PdfByteRenderingSurface).Bitmap;

			int newUsedLineXOffset = sourceX;
			int newUsedLineYOffset = source.width;
			if (mask == null)
			{
				maskOffset = 0;
				newUsedLineXOffset = 0;
				newUsedLineYOffset = 0;

				mask = new byte[source.width];
				for (int count = 0; count < source.width; count++)
				{
					mask[count] = 255;
				}
			}

			for (int i = 0; i < height; i++)
			{
				blender.BlendGrayAlpha(this.surface.Bitmap, ((i + destY - this.surface.Bounds.Y1) * this.surface.width + (destX - this.surface.Bounds.X1)) * 2, width, bitmap, ((i + sourceY - source.Bounds.Y1) * source.width + sourceX) * 2, mask, i * newUsedLineYOffset + newUsedLineXOffset);
			}
		}
	}

	/// <summary>
	/// Same gray and alpha staging as GrayAlphaSurfacePainter, but surface offsets are passed as pixel
	/// indices rather than byte offsets.
	/// </summary>
	internal class Gray8SurfacePainter : SurfacePainter
	{
		private PdfByteRenderingSurface surface;
		private byte[] lineBuffer;
		private const int LineBufferPixels = 16384;

		internal Gray8SurfacePainter(PdfByteRenderingSurface surface, byte[] fillColor)
		{
			this.surface = surface;
			this.lineBuffer = new byte[32768];
			if (fillColor != null)
			{
				byte gray = (byte)((fillColor[0] + fillColor[1] + fillColor[2]) / 3);
				for (int i = 0; i < LineBufferPixels; i++)
				{
					this.lineBuffer[2 * i] = gray;
					this.lineBuffer[2 * i + 1] = fillColor[3];
				}
			}
		}

		internal override void PaintSpans(Scanline spans)
		{
			int y = spans.GetRow();

			int num_elements = spans.GetSpanCount();

			int i = 1;
			ScanlineSpan span = spans.items[i];
			while (i <= num_elements)
			{
				// The destination offset here has no byte multiplier, and the run is read from
				// buffer index 0 like the other painters.
				blender.BlendGray(surface.Bitmap, (y - surface.Bounds.Y1) * surface.width + (span.x - surface.Bounds.X1), span.length, lineBuffer, 0, spans.coverage, span.coverageOffset);
				span = spans.items[++i];
			}
		}

		internal override void PaintColors(int x, int y, int length, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
		{
			{
				byte red, green, blue, alpha;
				for (int currentGroup = 0; currentGroup < length; currentGroup++)
				{
					alpha = (byte)((colors[colorOffset + currentGroup] >> 24) & 0xFF);
					red = (byte)((colors[colorOffset + currentGroup] >> 16) & 0xFF);
					green = (byte)((colors[colorOffset + currentGroup] >> 8) & 0xFF);
					blue = (byte)((colors[colorOffset + currentGroup]) & 0xFF);

					this.lineBuffer[2 * currentGroup] = (byte)((red + green + blue) / 3);
					this.lineBuffer[2 * currentGroup + 1] = alpha;
				}
			}
			blender.BlendGray(this.surface.Bitmap, (y - this.surface.Bounds.Y1) * this.surface.width + (x - this.surface.Bounds.X1), length, this.lineBuffer, 0, coverage, coverageOffset);
		}

		internal override void PaintSurface(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, byte[] mask, int maskOffset)
		{
			byte[] bitmap = (source as PdfByteRenderingSurface).Bitmap;

			int newUsedLineXOffset = sourceX;
			int newUsedLineYOffset = source.width;
			if (mask == null)
			{
				maskOffset = 0;
				newUsedLineXOffset = 0;
				newUsedLineYOffset = 0;

				mask = new byte[source.width];
				for (int count = 0; count < source.width; count++)
				{
					mask[count] = 255;
				}
			}

			for (int i = 0; i < height; i++)
			{
				// The destination offset is a plain pixel index, while the source offset still
				// advances 2 bytes per pixel.
				blender.BlendGray(this.surface.Bitmap, (i + destY - this.surface.Bounds.Y1) * this.surface.width + (destX - this.surface.Bounds.X1), width, bitmap, ((i + sourceY - source.Bounds.Y1) * source.width + sourceX) * 2, mask, i * newUsedLineYOffset + newUsedLineXOffset);
			}
		}
	}


	/// <summary>
	/// Paints a surface stored as 3 bytes per pixel but stages colours in the 4-byte layout: the
	/// line buffer holds 16384 pixels of 4 bytes, and PaintSurface reads its source at 4 bytes per
	/// pixel.
	/// </summary>
	internal class ThreeByteSurfacePainter : SurfacePainter
	{
		private PdfByteRenderingSurface surface;
		private byte[] lineBuffer;
		private const int LineBufferPixels = 16384;

		internal ThreeByteSurfacePainter(PdfByteRenderingSurface surface, byte[] fillColor)
		{
			this.surface = surface;
			this.lineBuffer = new byte[65536];
			if (fillColor != null)
			{
				for (int i = 0; i < LineBufferPixels; i++)
				{
					Buffer.BlockCopy(fillColor, 0, this.lineBuffer, i*4, 4);
				}
			}
		}

		internal override void PaintSpans(Scanline spans)
		{
			int y = spans.GetRow();

			int num_elements = spans.GetSpanCount();

			int i = 1;
			ScanlineSpan span = spans.items[i];
			while (i <= num_elements)
			{
				// Only the destination offset is multiplied by 3; the buffer offset stays 0 with
				// the buffer's 4-byte stride.
				blender.BlendThreeByte(surface.Bitmap, ((y - surface.Bounds.Y1)*surface.width + (span.x - surface.Bounds.X1))*3, span.length, lineBuffer, 0, spans.coverage, span.coverageOffset);
				span = spans.items[++i];
			}
		}

		internal override void PaintColors(int x, int y, int length, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
		{
			for (int count = 0; count < length; count++)
			{
				// The unpacking matches the 4-byte painter, so staged pixels keep 4 bytes each
				// even though the destination holds 3.
				this.lineBuffer[4 * count + 3] = (byte)((colors[colorOffset + count] >> 24) & 0xFF);
				this.lineBuffer[4 * count] = (byte)((colors[colorOffset + count] >> 16) & 0xFF);
				this.lineBuffer[4 * count + 1] = (byte)((colors[colorOffset + count] >> 8) & 0xFF);
				this.lineBuffer[4 * count + 2] = (byte)((colors[colorOffset + count])& 0xFF);
			}
			blender.BlendThreeByte(this.surface.Bitmap, ((y-this.surface.Bounds.Y1)*this.surface.width + (x - this.surface.Bounds.X1))*3, length, this.lineBuffer, 0, coverage, coverageOffset);
		}

		internal override void PaintSurface(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, byte[] mask, int maskOffset)
		{
			byte[] bitmap = (source as PdfByteRenderingSurface).Bitmap;

			int newUsedLineXOffset = sourceX;
			int newUsedLineYOffset = source.width;
			if (mask == null)
			{
				maskOffset = 0;
				newUsedLineXOffset = 0;
				newUsedLineYOffset = 0;

				mask = new byte[source.width];
				for (int count = 0; count < source.width; count++)
				{
					mask[count] = 255;
				}
			}

			for (int i = 0; i < height; i++)
			{
				blender.BlendThreeByte(this.surface.Bitmap, ((i + destY-this.surface.Bounds.Y1)*this.surface.width + (destX - this.surface.Bounds.X1))*3, width, bitmap, ((i + sourceY - source.Bounds.Y1)*source.width + sourceX)*4, mask, i * newUsedLineYOffset + newUsedLineXOffset);
			}
		}
	}

	/// <summary>
	/// Keeps a linked list of LineSegment nodes that is reused: resetting rewinds to the head
	/// without freeing anything, and later nodes are overwritten in place.
	/// </summary>
	internal class LineSegmentPool
	{
		/// <summary>
		/// The head node is never returned by BatchBuildMenu; it only anchors the chain of reusable
		/// nodes.
		/// </summary>
		private LineSegment first;
		/// <summary>
		/// This is the last node handed out since the last rewind, and the next request takes the
		/// node that follows it.
		/// </summary>
		private LineSegment current;

		internal LineSegmentPool()
		{
			UpdateActivator();
		}

		/// <summary>
		/// Reuses the node after current if one exists, overwriting its coordinates and clearing
		/// generatorAvailable and urlHandle; otherwise it appends a new node. Either way, current
		/// moves onto the returned node, so after a rewind n requests return the same n objects as
		/// before, in the same order.
		/// </summary>
		internal LineSegment BatchBuildMenu(int x1, int y1, int x2, int y2)
		{
			LineSegment result = this.current.nextInPool;
			if (result == null)
			{
				result = new LineSegment(x1, y1, x2, y2);
				this.current.nextInPool = result;
			}
			else
			{
				result.x1 = x1;
				result.y1 = y1;
				result.x2 = x2;
				result.y2 = y2;
				result.generatorAvailable = null;
				result.urlHandle = null;
			}
			this.current = this.current.nextInPool;
			return result;
		}

		/// <summary>
		/// Rewinds to the head so that later requests overwrite existing nodes; a node handed out
		/// earlier can therefore change under its holder.
		/// </summary>
		internal void ConnectRegistry()
		{
			current = first;
		}

		/// <summary>
		/// Builds a fresh head with fixed coordinates and drops the link to every node built so
		/// far; the constructor calls it so current is set before the first request.
		/// </summary>
		internal void UpdateActivator()
		{
			first = (current = new LineSegment(32767, 32767, 0, 0));
		}
	}
}
