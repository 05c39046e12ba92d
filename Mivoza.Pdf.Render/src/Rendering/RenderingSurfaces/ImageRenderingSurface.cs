using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents pdf rendering surface backed by bitmap file as source of pixels.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ImageRenderingSurface : PdfRenderingSurface
	{
		private bool isMask;
		private readonly PixelProvider pixelProvider;
        private bool interpolate;

		/// <summary>
		/// Creates new pdf rendering surface.
		/// </summary>
		/// <param name="image">Source of pixels for surface.</param>
		/// <param name="isMask">If true, image will be interpreted as stencil mask.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageRenderingSurface(PdfVisualImage image, bool isMask)
		{
			this.isMask = isMask;

			// ICC spaces are replaced by their alternate space, so the channel count follows the
			// alternate's component count.
			colorSpace = image.ColorSpace;
			if(image.ColorSpace != null)
			{
				if (image.ColorSpace.Type == PdfColorSpaceType.IccBased)
				{
					colorSpace = ((PdfIccColorSpace) image.ColorSpace).AlternateColorSpace;
				}
			}
            
			this.width = image.Width;
			this.height = image.Height;

			// A null colour space counts as one channel.
			channelCount = colorSpace != null ? colorSpace.ColorComponentCount : 1;

			if (!isMask)
			{
				// Non-mask images get one extra channel, placed after the colour components (for
				// example RGB gives 4).
				channelCount++;
			}

			Bounds = new BoundingBox(0, 0, this.width, this.height);

            interpolate = image.Interpolate;
			pixelProvider = PixelProvider.Create(image, isMask);
		}

		/// <summary>
		/// Gets pixel provider for this surface.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PixelProvider PixelProvider
		{
			get { return pixelProvider; }
		}

		/// <summary>
		/// Gets bool value determining whether unvisible pixels should be interpolated when viewing surface.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Interpolate
		{
			get { return interpolate; }
		}

		internal override PdfRenderingSurface CreateShallowCopy()
		{
			// The new surface is built again from the same source image, not an empty buffer.
			return new ImageRenderingSurface(pixelProvider.Image, isMask);
		}


		/// <summary>
		/// Creates compatible rendering surface of the same type holding requested surface size.
		/// </summary>
		/// <param name="x">The X position of the area of the input surface.</param>
		/// <param name="y">The Y position of the area of the input surface.</param>
		/// <param name="width">The width of the requested surface.</param>
		/// <param name="height">The height of the requested surface.</param>
		/// <param name="copyData">If true, surface data will also be copied.</param>
		/// <returns>Compatible surface created.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			// Single-channel or colourless sources get a single-channel surface.
			if (colorSpace == null || channelCount == 1)
			{
				return new SingleChannelRenderingSurface(x, y, width, height);
			}

			if (colorSpace.Type == PdfColorSpaceType.Cmyk)
			{
				// CMYK sources get a surface with the same channel count as the source (CMYK plus alpha).
				return new NChannelRenderingSurface(x, y, width, height, channelCount);
			}

			// we want similar (not same) format as source
			return new PdfArgbIntRenderingSurface(x, y, width, height);
		}

		/// <summary>
		/// Gets color of the surface pixel.
		/// </summary>
		/// <param name="x">The X position of the pixel.</param>
		/// <param name="y">The Y position of the pixel.</param>
		/// <param name="color">The byte array where color will be copied, variable should have length at least [colorOffset + ColorChannelCount].</param>
		/// <param name="colorOffset">The offset index on the color parameter from where copy should start.</param>
		/// <returns>Number of copied color channels.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// The result reports channelCount; the provider decides how many bytes it actually
			// writes.
			pixelProvider.ReadPixel(x, y, color, colorOffset);

			return channelCount;
		}

		/// <summary>
		/// Gets color of the pixels horizontal line.
		/// </summary>
		/// <param name="x">The X position of the line (left edge).</param>
		/// <param name="y">The Y position of the line.</param>
		/// <param name="width">Horizontal line width.</param>
		/// <param name="span">The byte array where colors will be copied, variable should have length at least [spanOffset].</param>
		/// <param name="spanOffset">The offset index on the span parameter from where copy should start.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			pixelProvider.ReadPixels(x, y, width, span, spanOffset);
		}

		internal override void WriteBitmap(Stream stream)
		{
			// Writes the image's stream as stored, not decoded pixels.
			pixelProvider.Image.ImageStream.WriteTo(stream);
		}

		/// <summary>
		/// Creates copy of this image surface.
		/// </summary>
		/// <returns>Copy of this image rendering surface.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageRenderingSurface Copy()
		{
			// Builds a new image from the current one and rebuilds the pixel provider, keeping the
			// mask flag.
			return new ImageRenderingSurface(new PdfVisualImage(pixelProvider.Image), pixelProvider.IsImageMask);
		}
	}
}
