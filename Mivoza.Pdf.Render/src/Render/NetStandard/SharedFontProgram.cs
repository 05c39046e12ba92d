using System;
using System.IO;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Holder of a loaded font program (Program), shared between the fonts that use the
	/// same program.
	/// </summary>
	internal class SharedFontProgram
	{
		internal SharedFontProgram()
		{
		}

		/// <summary>
		/// The font program, or null when none could be loaded.
		/// </summary>
		internal FontProgram Program { get; set; }

		/// <summary>
		/// Loads a font program from the embedded stream, or by name from the substitute fonts
		/// when there is no stream. A program that cannot be read leaves Program null. A
		/// standard font keeps the built-in encoding of its substitute program either way, so
		/// useBuiltInEncoding needs no handling here.
		/// </summary>
		internal static SharedFontProgram Load(Stream fontStream, string subType, string fontName, int fontIndex, bool useSystemFonts, bool isCidFont, bool useBuiltInEncoding)
		{
			SharedFontProgram program = new SharedFontProgram();
			try
			{
				program.Program = FontProgram.Open(fontStream, subType, fontName, fontIndex, isCidFont, useSystemFonts);
			}
			catch (Exception)
			{
				// A damaged font program is treated as a missing one; the caller substitutes.
				program.Program = null;
			}

			return program;
		}
	}
}
