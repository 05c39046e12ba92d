using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Blends onto a surface of packed ARGB ints, one int per pixel; the fill colour (R, G, B, A
	/// bytes) is packed once into every entry of lineBuffer.
	/// </summary>
	internal class IntSurfacePainter : SurfacePainter
	{
		private PdfIntRenderingSurface surface;
		private int[] lineBuffer;
		private const int LineBufferPixels = 32768;

		internal IntSurfacePainter(PdfIntRenderingSurface surface, byte[] fillColor)
		{
			this.surface = surface;
			this.lineBuffer = new int[LineBufferPixels];
			if (fillColor != null)
			{
				// Bytes arrive as R, G, B, A and are packed as A, R, G, B from high byte to low:
				// {255, 0, 0, 128} becomes 0x80FF0000.
				int color = (fillColor[3] << 24) | (fillColor[0] << 16) | (fillColor[1] << 8) | fillColor[2];
				for (int i = 0; i < LineBufferPixels; i++)
				{
					this.lineBuffer[i] = color;
				}
			}
		}

		internal override void PaintSpans(Scanline spans)
		{
			int y = spans.GetRow();
			// Spans are read from items[1] up to items[GetSpanCount()] inclusive; items[0] is
			// never read here.
			for (int i = spans.GetSpanCount(), count = 1; count <= i; count++)
			{
				ScanlineSpan span = spans.items[count];
				// Every span reads its colour from the start of lineBuffer, so all spans blend the
				// same solid fill.
				blender.Blend(surface.Bitmap, (y - surface.Bounds.Y1) * surface.width + (span.x - surface.Bounds.X1), span.length, lineBuffer, 0, spans.coverage, span.coverageOffset);
			}
		}

		internal override void PaintColors(int x, int y, int length, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
		{
			blender.Blend(this.surface.Bitmap, (y - this.surface.Bounds.Y1) * this.surface.width + (x - this.surface.Bounds.X1), length, colors, colorOffset, coverage, coverageOffset);
		}

		internal override void PaintSurface(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, byte[] mask, int maskOffset)
		{
			// source must be a PdfIntRenderingSurface; the cast yields null otherwise.
			int[] bitmap = (source as PdfIntRenderingSurface).Bitmap;

			int maskX = sourceX;
			int maskStride = source.width;
			// Without a mask, one row of 255s with stride 0 is reused for every row, giving each
			// source pixel full coverage.
			if (mask == null)
			{
				maskX = 0;
				maskStride = 0;
				mask = new byte[source.width];
				for (int count = 0; count < source.width; count++)
				{
					mask[count] = 255;
				}
			}

			for (int i = 0; i < height; i++)
			{
				blender.Blend(this.surface.Bitmap, (i + destY - this.surface.Bounds.Y1) * this.surface.width + (destX - this.surface.Bounds.X1), width, bitmap, (i + sourceY - source.Bounds.Y1) * source.width + sourceX, mask, i * maskStride + maskX);
			}
		}
	}
}
