/*
 * Bilinearly samples 3-byte RGB pixels straight from the image's first strip, with the same
 * half-texel shift, clamping, four-texel weighting and bottom-up row order as the palette sampler.
 * Every output pixel takes the sampler's opacity as its alpha byte.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  BilinearRgbSampler.cs
	/// </summary>
	/// <exclude />
	internal class BilinearRgbSampler : ImageSampler
	{
		#region Constructors

		internal BilinearRgbSampler(PdfVisualImage image, SpanInterpolator interpolator, byte opacity) : base(image, interpolator, opacity)
		{
			bytesPerPixel = 3;
		}

		#endregion

		#region Instance Methods

		internal override void Draw(int[] buffer, int offset, int dstx, int dsty, int count)
		{
			interpolator.BeginSpan(dstx + centerOffsetX, dsty + centerOffsetY, count);

			// Despite its name, this holds the raw pixel bytes: rows of w * 3 bytes with no
			// padding between them.
			var palette = ((PdfImageStream)image.ImageStream).Strips[0];
			var w = image.Width;
			var h = image.Height;
			int[] m = new int[3];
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

				// 32768 is half of the 65536 weight total, so the >> 16 at the end rounds to
				// nearest.
				m[0] = m[1] = m[2] = 1 << (I + 7);

				fx &= maxval - 1;
				fy &= maxval - 1;

				var x0 = x;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				var y0 = y;
				if (y0 < 0) y0 = 0;
				if (y0 >= h) y0 = h - 1;
				// For w = 10, h = 5, x0 = 2 and y0 = 1, the index is ((5 - 1 - 1) * 10 + 2) * 3 =
				// 96.
				idx = ((image.Height - y0 - 1) * w + x0) * bytesPerPixel;
				var s = (maxval - fx) * (maxval - fy);
				m[0] += s * palette[idx++];
				m[1] += s * palette[idx++];
				m[2] += s * palette[idx];

				x0 = x + 1;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				idx = ((image.Height - y0 - 1) * w + x0) * bytesPerPixel;
				s = fx * (maxval - fy);
				m[0] += s * palette[idx++];
				m[1] += s * palette[idx++];
				m[2] += s * palette[idx];

				x0 = x;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				y0 = y + 1;
				if (y0 < 0) y0 = 0;
				if (y0 >= h) y0 = h - 1;
				if (y0 >= h) y0 = h - 1;
				idx = ((image.Height - y0 - 1) * w + x0) * bytesPerPixel;
				s = (maxval - fx) * (fy);
				m[0] += s * palette[idx++];
				m[1] += s * palette[idx++];
				m[2] += s * palette[idx];

				x0 = x + 1;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				idx = ((image.Height - y0 - 1) * w + x0) * bytesPerPixel;
				s = fx * fy;
				m[0] += s * palette[idx++];
				m[1] += s * palette[idx++];
				m[2] += s * palette[idx];

				// The alpha byte is the opacity alone, and each channel sum shifted right by 16 is
				// one 0..255 byte.
				buffer[offset++] = (opacity << 24) + (m[0] >> 16 << 16) + (m[1] >> 16 << 8) + (m[2] >> 16);

				interpolator = SpanInterpolator.Next(interpolator);
				--count;
			}
			while (count > 0);
		}

		#endregion
	}
}
