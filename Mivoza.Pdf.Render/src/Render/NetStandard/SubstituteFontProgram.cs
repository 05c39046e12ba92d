namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Font program for a font that is neither embedded nor one of the standard fonts: the
	/// closest standard substitute by the font's name (serif, monospaced or sans serif, in the
	/// weight and slant the name gives).
	/// </summary>
	internal class SubstituteFontProgram : StandardFontProgram
	{
		internal SubstituteFontProgram()
		{
		}

		/// <summary>
		/// How glyphs of this program are looked up (by name, as in a Type 1 program).
		/// </summary>
		internal FontProgramKind DetachDevice
		{
			get { return this.Kind; }
		}
	}
}
