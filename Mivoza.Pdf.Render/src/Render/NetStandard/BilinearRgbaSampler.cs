/*
 * Bilinearly samples 4-byte RGBA pixels from the image's first strip. The alpha is scaled by
 * opacity / 255. When a subset sampler is given, it draws the same span into a separate buffer
 * first. After the main loop, each output pixel keeps its RGB, and its alpha is replaced by the
 * low byte of the subset's pixel scaled by opacity.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  BilinearRgbaSampler
	/// </summary>
	/// <exclude />
	internal class BilinearRgbaSampler : ImageSampler
	{
		#region Constructors

		internal BilinearRgbaSampler(PdfVisualImage image, SpanInterpolator interpolator, byte opacity, ImageSampler subset) : base(image, interpolator, opacity)
		{
			bytesPerPixel = 4;
			this.sub = subset;
		}

		#endregion

		#region Instance Methods

		internal override void Draw(int[] buffer, int offset, int dstx, int dsty, int count)
		{
			interpolator.BeginSpan(dstx + centerOffsetX, dsty + centerOffsetY, count);

			var palette = ((PdfImageStream)image.ImageStream).Strips[0];
			var w = image.Width;
			var h = image.Height;
			int[] m = new int[4];
			// This buffer is sized to the count passed in, before the loop counts it down, so the
			// merge below covers exactly the pixels written.
			int[] subbuf = new int[count];
			int idx;
			// The start offset is kept here because offset advances inside the loop.
			int buf = offset;

			// The subset samples the same destination span through its own SpanInterpolator.
			if (sub != null)
				sub.Draw(subbuf, 0, dstx, dsty, count);

			do
			{
				int fx = 0;
				int fy = 0;
				interpolator.GetPosition(ref fx, ref fy);

				fx -= halfPixelX;
				fy -= halfPixelY;

				var x = fx >> I;
				var y = fy >> I;

				m[0] = m[1] = m[2] = m[3] = 1 << (I + 7);

				fx &= maxval - 1;
				fy &= maxval - 1;

				var x0 = x;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				var y0 = y;
				if (y0 < 0) y0 = 0;
				if (y0 >= h) y0 = h - 1;
				idx = ((image.Height - y0 - 1) * w + x0) * bytesPerPixel;
				var s = (maxval - fx) * (maxval - fy);
				m[0] += s * palette[idx++];
				m[1] += s * palette[idx++];
				m[2] += s * palette[idx++];
				m[3] += s * palette[idx];

				x0 = x + 1;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				idx = ((image.Height - y0 - 1) * w + x0) * bytesPerPixel;
				s = fx * (maxval - fy);
				m[0] += s * palette[idx++];
				m[1] += s * palette[idx++];
				m[2] += s * palette[idx++];
				m[3] += s * palette[idx];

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
				m[2] += s * palette[idx++];
				m[3] += s * palette[idx];

				x0 = x + 1;
				if (x0 < 0) x0 = 0;
				if (x0 >= w) x0 = w - 1;
				idx = ((image.Height - y0 - 1) * w + x0) * bytesPerPixel;
				s = fx * fy;
				m[0] += s * palette[idx++];
				m[1] += s * palette[idx++];
				m[2] += s * palette[idx++];
				m[3] += s * palette[idx];

				// Here the alpha is (a * opacity) / 255; a = 128 with opacity = 255 stays 128.
				buffer[offset++] = ((m[3] >> 16) * opacity / maxcomp << 24) + (m[0] >> 16 << 16) + (m[1] >> 16 << 8) + (m[2] >> 16);

				interpolator = SpanInterpolator.Next(interpolator);
				--count;
			}
			while (count > 0);

			if (sub != null)
			{
				// The low byte of a subset pixel is its blue byte. The new alpha is (s * opacity +
				// 255) >> 8, so s = 255 with opacity = 128 gives 128. The alpha computed in the
				// loop is discarded.
				for (var i = 0; i < subbuf.Length; ++i)
					buffer[buf + i] = (buffer[buf + i] & 0xffffff) + ((subbuf[i] & 0xff) * opacity + 0xff >> 8 << 24);
			}
		}

		#endregion

		#region Instance Data

		/// <summary>
		/// This field is optional; when it is null, the alpha comes from the image's own fourth
		/// byte.
		/// </summary>
		private ImageSampler sub;

		#endregion
	}
}
