/*
 * Nearest-neighbour sampler for pixels that are one-byte indices into the image's own palette.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  NearestIndexedByteSampler.cs
	/// </summary>
	/// <exclude />
	internal class NearestIndexedByteSampler : NearestPaletteSampler
	{
		#region Constructors

		internal NearestIndexedByteSampler(PdfVisualImage image, SpanInterpolator interpolator, byte opacity) : base(image, interpolator, image.Palette, opacity)
		{
			bytesPerPixel = 1;
		}

		#endregion

		#region Instance Methods

		internal override int FormatBookmark(int x, int y)
		{
			// Rows are Width bytes with no padding, and y arrives already flipped to the stored
			// bottom-up row.
			return ((PdfImageStream)image.ImageStream).Strips[0][y * image.Width + x];
		}

		#endregion
	}
}
