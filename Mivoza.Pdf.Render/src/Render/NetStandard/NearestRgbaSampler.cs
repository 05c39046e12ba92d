/*
 * Nearest-neighbour sampling of 4-byte RGBA pixels from the image's first strip. It uses the same
 * floor, clamp and bottom-up lookup as the RGB sampler. The alpha comes from each pixel's fourth
 * byte, and opacity is not applied.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  NearestRgbaSampler.cs
	/// </summary>
	/// <exclude />
	internal class NearestRgbaSampler : ImageSampler
	{
		#region Constructors

		internal NearestRgbaSampler(PdfVisualImage image, SpanInterpolator interpolator, byte opacity) : base(image, interpolator, opacity)
		{
			bytesPerPixel = 4;
		}

		#endregion

		#region Instance Methods

		internal override void Draw(int[] buffer, int offset, int dstx, int dsty, int count)
		{
			interpolator.BeginSpan(dstx + centerOffsetX, dsty + centerOffsetY, count);

			var palette = ((PdfImageStream)image.ImageStream).Strips[0];
			var w = image.Width;
			var h = image.Height;

			do
			{
				int idx;
				int fx = 0;
				int fy = 0;
				interpolator.GetPosition(ref fx, ref fy);

				var x = fx >> I;
				var y = fy >> I;

				if (x < 0) x = 0;
				if (x >= w) x = w - 1;
				if (y < 0) y = 0;
				if (y >= h) y = h - 1;

				// For w = 4, h = 3, x = 1 and y = 0, the index is ((3 - 0 - 1) * 4 + 1) * 4 = 36.
				idx = ((image.Height - y - 1) * w + x) * bytesPerPixel;
				buffer[offset++] = (palette[idx + 3] << 24) + (palette[idx] << 16) + (palette[idx + 1] << 8) + palette[idx + 2];

				interpolator = SpanInterpolator.Next(interpolator);
				--count;
			}
			while (count > 0);
		}

		#endregion
	}
}
