/*
 * An AspectSettings subclass that reads one-byte palette indices from the first strip of the image
 * stream.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	///  ServerResolver.cs
	/// </summary>
	/// <exclude />
	internal class ServerResolver : AspectSettings
	{
		#region Constructors

		internal ServerResolver(PdfVisualImage image, SpanInterpolator emulatorTable, ImageTable surface, byte opacity) : base(image, emulatorTable, surface, image.Palette, opacity)
		{
			row = 1;
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// x is clamped to 0..categoryHandle - 1 and y to 0..idCount - 1 before the lookup, but the
		/// row stride is still image.Width.
		/// </summary>
		internal override int FormatBookmark(int x, int y)
		{
			if (x < 0)
				x = 0;
			if (x >= categoryHandle)
				x = categoryHandle - 1;
			if (y < 0)
				y = 0;
			if (y >= idCount)
				y = idCount - 1;

			return ((PdfImageStream)image.ImageStream).Strips[0][y * image.Width + x];
		}

		#endregion
	}
}
