/*
 * Nearest-neighbour sampling of 3-byte RGB pixels from the image's first strip. Each pixel is
 * floored to a texel, clamped and read bottom-up, and the sampler's opacity becomes the alpha
 * byte.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// NearestRgbSampler.cs
	/// </summary>
	/// <exclude />
	internal class NearestRgbSampler : ImageSampler
	{
		#region Constructors

		internal NearestRgbSampler(PdfVisualImage image, SpanInterpolator interpolator, byte opacity) : base(image, interpolator, opacity)
		{
			bytesPerPixel = 3;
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
				int fx = 0;
				int fy = 0;
				interpolator.GetPosition(ref fx, ref fy);

				// The arithmetic shift floors the 8.8 value, so 700 gives texel 2 and -10 gives
				// -1, which the clamp below turns into 0.
				var x = fx >> I;
				var y = fy >> I;

				if (x < 0) x = 0;
				if (x >= w) x = w - 1;
				if (y < 0) y = 0;
				if (y >= h) y = h - 1;

				// For w = 4, h = 3, x = 1 and y = 0, the index is ((3 - 0 - 1) * 4 + 1) * 3 = 27.
				var idx = ((image.Height - y - 1) * w + x) * bytesPerPixel;

				buffer[offset++] = (opacity << 24) + (palette[idx] << 16) + (palette[idx + 1] << 8) + (palette[idx + 2]);

				interpolator = SpanInterpolator.Next(interpolator);
				--count;
			}
			while (count > 0);
		}

		#endregion
	}
}
