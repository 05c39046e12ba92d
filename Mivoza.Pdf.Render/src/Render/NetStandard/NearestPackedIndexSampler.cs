/*
 * Nearest-neighbour sampler for palette indices packed 1, 2 or 4 bits to a byte, with the leftmost
 * pixel in the highest bits.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  NearestPackedIndexSampler.cs
	/// </summary>
	/// <exclude />
	internal class NearestPackedIndexSampler : NearestPaletteSampler
	{
		#region Constructors

		internal NearestPackedIndexSampler(PdfVisualImage image, SpanInterpolator interpolator, byte[] palette, byte opacity) : base(image, interpolator, palette, opacity)
		{
			bytesPerPixel = 1;

			bp = image.BitsPerComponent;
			// This is the number of samples per byte: 8 for 1 bit, 4 for 2 bits, 2 for 4 bits.
			spp = 8 / bp;

			switch (bp)
			{
				case 1:
					mask = 0x1;
					// The row length is rounded up to whole bytes, so a 10-pixel row at 1 bit
					// takes 2 bytes.
					sll = (image.Width + 7) / 8;
					break;
				case 2:
					mask = 0x3;
					sll = (image.Width + 3) / 4;
					break;
				case 4:
					mask = 0xf;
					sll = (image.Width + 1) / 2;
					break;
				default:
					mask = 0xff;
					break;
			}
		}

		#endregion

		#region Instance Methods

		internal override int FormatBookmark(int x, int y)
		{
			var sp = ((PdfImageStream)image.ImageStream).Strips[0];
			var return_value = y * sll + x / spp;
			var xi = x % spp;
			// For bp = 2 and x = 5, the code reads byte 1 with shift (4 - 1 - 1) * 2 = 4 and mask
			// 3.
			var s = (spp - 1 - xi) * bp;
			return sp[return_value] >> s & mask;
		}

		#endregion

		#region Instance Data

		private int mask;
		private int sll;
		private int spp;
		private int bp;

		#endregion
	}
}
