using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal partial class FontProgram
	{
		/// <summary>
		/// Builds the outline of one glyph; each font program kind overrides it. The base program
		/// has no glyphs.
		/// </summary>
		protected virtual GlyphDefinition LoadGlyph(int glyphCode)
		{
			return null;
		}

		/// <summary>
		/// The program's character-to-glyph tables; the base program has none.
		/// </summary>
		internal virtual OtfEncodingRecordTable[] EncodingRecords
		{
			get { return null; }
		}
	}
}
