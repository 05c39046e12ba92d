using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering
{
	/// <summary>Font programs to draw in place of the fonts a PDF names.</summary>
	/// <remarks>
	/// Keys are font names as in the PDF (for example "/Arial,Bold"), or "/Default" for every
	/// font without an embedded program. Adding ";forcesubstitution" to a key applies the
	/// mapping even when the PDF embeds the font. Values are TrueType, OpenType, CFF or Type 1
	/// font streams; they are read from their current position.
	/// </remarks>
	public class PdfFontSubstitution
	{
		private Dictionary<string, Stream> mappings;

		private Dictionary<string, RenderFont> loadedFonts;

		/// <summary>Initializes a new, empty instance of the PdfFontSubstitution class.</summary>
		public PdfFontSubstitution()
		{
			this.mappings = new Dictionary<string, Stream>();
			this.loadedFonts = new Dictionary<string, RenderFont>();
		}

		/// <summary>Gets the font name to font stream mappings.</summary>
		public Dictionary<string, Stream> Mappings
		{
			get { return this.mappings; }
		}

		/// <summary>
		/// Fonts already loaded from the mappings, by key.
		/// </summary>
		internal Dictionary<string, RenderFont> BatchBuildMenu
		{
			get { return this.loadedFonts; }
		}
	}
}
