/*
 * Nearest-neighbour sampling for palette images. Each destination position is floored to a texel,
 * clamped to the image bounds and flipped to the stored bottom-up row. FormatBookmark then turns
 * that texel into a palette index. The base FormatBookmark returns 0, so it is the subclasses that
 * supply real indices. The 4-byte palette entry is packed into ARGB with its fourth byte as the
 * alpha; opacity is not applied.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  NearestPaletteSampler.cs
	/// </summary>
	/// <exclude />
	internal class NearestPaletteSampler : ImageSampler
	{
		#region Constructors

		internal NearestPaletteSampler(PdfVisualImage image, SpanInterpolator interpolator, byte[] palette, byte opacity) : base(image, interpolator, opacity)
		{
			bytesPerPixel = 1;
			this.palette = palette;
		}

		#endregion

		#region Instance Methods

		internal virtual int FormatBookmark(int x, int y)
		{
			return 0;
		}

		/// <summary>
		/// The do/while body runs before count is tested, so one pixel is written even when count
		/// is 0 or less.
		/// </summary>
		internal override void Draw(int[] buffer, int offset, int dstx, int dsty, int count)
		{
			interpolator.BeginSpan(dstx + centerOffsetX, dsty + centerOffsetY, count);

			var w = image.Width;
			var h = image.Height;

			do
			{
				int fx = 0;
				int fy = 0;
				interpolator.GetPosition(ref fx, ref fy);

				// There is no half-pixel subtraction here. The 0.5 added in BeginSpan already
				// centres the sample, so flooring picks the texel that contains it.
				var x = fx >> I;
				var y = fy >> I;

				if (x < 0) x = 0;
				if (x >= w) x = w - 1;
				if (y < 0) y = 0;
				if (y >= h) y = h - 1;

				var idx = FormatBookmark(x, image.Height - y - 1);
				// Entry bytes 0, 1 and 2 become red, green and blue, and byte 3 becomes the alpha.
				buffer[offset++] = (palette[idx * 4 + 3] << 24) + (palette[idx * 4 + 0] << 16) + (palette[idx * 4 + 1] << 8) + palette[idx * 4 + 2];

				interpolator = SpanInterpolator.Next(interpolator);
				--count;
			}
			while (count > 0);
		}

		#endregion

		#region Instance Data

		private byte[] palette;

		#endregion
	}
}
