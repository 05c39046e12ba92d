/*
 * Bilinearly samples an image whose pixels are palette indices and writes one packed ARGB int per
 * destination pixel. Draw starts the interpolator at the centre of the first destination pixel.
 * For each pixel it reads the 8.8 fixed-point source position and subtracts half a texel. It then
 * blends the four neighbouring texels, each clamped to the image bounds and weighted by products
 * of the fractional distances. FormatBookmark supplies the palette index of a texel; here it
 * returns 0, and BilinearIndexedByteSampler overrides it to read real data. Destination row y
 * reads stored row Height - y - 1, so the stored rows run bottom-up.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  BilinearPaletteSampler.cs
	/// </summary>
	/// <exclude />
	internal class BilinearPaletteSampler : ImageSampler
	{
		#region Constructors

		internal BilinearPaletteSampler(PdfVisualImage image, SpanInterpolator interpolator, byte[] palette, byte opacity) : base(image, interpolator, opacity)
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
			int[] m = new int[4];
			int idx;

			do
			{
				int fx = 0;
				int fy = 0;
				interpolator.GetPosition(ref fx, ref fy);

				fx -= halfPixelX;
				fy -= halfPixelY;

				var x = fx >> I;
				var y = fy >> I;

				// Each sum starts at 1 << 15 = 32768, half of 65536, which is the total of the
				// four weights, so the final >> 16 rounds to nearest instead of truncating.
				m[0] = m[1] = m[2] = m[3] = 1 << (I + 7);

				// This keeps only the fraction, 0..255; for example fx = 700 gives x = 2 and fx =
				// 188.
				fx &= maxval - 1;
				fy &= maxval - 1;

				var x0 = x;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				var y0 = y;
				if (y0 < 0) y0 = 0;
				if (y0 >= h) y0 = h - 1;
				idx = FormatBookmark(x0, image.Height - y0 - 1);
				// The four weights always sum to 65536; with fx = 64 and fy = 0 this one is 192 *
				// 256 and the right neighbour gets 64 * 256.
				var s = (maxval - fx) * (maxval - fy);
				m[0] += s * palette[idx * 4 + 0];
				m[1] += s * palette[idx * 4 + 1];
				m[2] += s * palette[idx * 4 + 2];
				m[3] += s * palette[idx * 4 + 3];

				x0 = x + 1;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				idx = FormatBookmark(x0, image.Height - y0 - 1);
				s = fx * (maxval - fy);
				m[0] += s * palette[idx * 4 + 0];
				m[1] += s * palette[idx * 4 + 1];
				m[2] += s * palette[idx * 4 + 2];
				m[3] += s * palette[idx * 4 + 3];

				x0 = x;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				y0 = y + 1;
				if (y0 < 0) y0 = 0;
				if (y0 >= h) y0 = h - 1;
				if (y0 >= h) y0 = h - 1;
				idx = FormatBookmark(x0, image.Height - y0 - 1);
				s = (maxval - fx) * (fy);
				m[0] += s * palette[idx * 4 + 0];
				m[1] += s * palette[idx * 4 + 1];
				m[2] += s * palette[idx * 4 + 2];
				m[3] += s * palette[idx * 4 + 3];

				x0 = x + 1;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				idx = FormatBookmark(x0, image.Height - y0 - 1);
				s = fx * fy;
				m[0] += s * palette[idx * 4 + 0];
				m[1] += s * palette[idx * 4 + 1];
				m[2] += s * palette[idx * 4 + 2];
				m[3] += s * palette[idx * 4 + 3];

				// Precedence makes the alpha (255 + a * opacity) >> 8, where a is the blended
				// palette alpha; a = 255 and opacity = 255 give 65280 >> 8 = 255.
				buffer[offset++] = ((255 + (m[3] >> 16) * opacity >> 8) << 24) + (m[0] >> 16 << 16) + (m[1] >> 16 << 8) + (m[2] >> 16);

				// Next advances both steppers in place by one destination pixel.
				interpolator = SpanInterpolator.Next(interpolator);
				--count;
			}
			while (count > 0);
		}

		#endregion

		#region Instance Data

		/// <summary>
		/// Each entry takes 4 bytes: bytes 0, 1 and 2 go to red, green and blue, and byte 3 is the
		/// entry's alpha.
		/// </summary>
		private byte[] palette;

		#endregion
	}
}
