using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  ImageSampler.cs
	/// </summary>
	/// <exclude />
	internal class ImageSampler
	{
		#region Constructors

		/// <summary>
		/// Base for the image samplers. Each subclass sets bytesPerPixel to the number of bytes it reads per
		/// pixel.
		/// </summary>
		internal ImageSampler(PdfVisualImage image, SpanInterpolator interpolator, byte opacity)
		{
			this.image = image;
			this.interpolator = interpolator;
			this.opacity = opacity;

			// Draw adds 0.5 to the span start, so each sample lands on the centre of its
			// destination pixel.
			centerOffsetX = centerOffsetY = 0.5;
			// 128 is half a pixel in SpanInterpolator's fixed point, which has 8 fraction bits. Only
			// the bilinear samplers subtract it.
			halfPixelX = halfPixelY = maxval / 2;
		}

		#endregion

		#region Instance Methods

		internal virtual void Init()
		{
		}

		/// <summary>
		/// Overrides write count packed pixels into buffer, starting at offset.
		/// </summary>
		internal virtual void Draw(int[] buffer, int offset, int dstx, int dsty, int count)
		{
		}

		#endregion

		#region Instance Properties

		internal SpanInterpolator SpanInterpolator
		{
			get { return interpolator; }
			set { interpolator = value; }
		}

		internal PdfVisualImage Image
		{
			get { return image; }
		}

		#endregion

		#region Instance Data

		protected SpanInterpolator interpolator;
		protected PdfVisualImage image;
		protected int halfPixelX;
		protected int halfPixelY;
		protected double centerOffsetX;
		protected double centerOffsetY;
		protected int bytesPerPixel;
		protected byte opacity;
		protected const int maxval = 256;
		protected const int I = 8;
		protected const int maxcomp = 255;

		#endregion

	}

	internal class BilinearIndexedByteSampler : BilinearPaletteSampler
	{
		internal BilinearIndexedByteSampler(PdfVisualImage image, SpanInterpolator interpolator, byte opacity) : base(image, interpolator, image.Palette, opacity)
		{
			bytesPerPixel = 1;
		}

		/// <summary>
		/// One index byte per pixel, with rows exactly Image.Width bytes long.
		/// </summary>
		internal override int FormatBookmark(int x, int y)
		{
			return ((PdfImageStream)Image.ImageStream).Strips[0][y * Image.Width + x];
		}
	}
}
