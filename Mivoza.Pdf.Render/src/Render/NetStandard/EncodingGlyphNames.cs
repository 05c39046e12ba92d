using System.Collections.Generic;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Glyph names of the codes 0-255 in the named PDF encodings. StandardEncoding is the default
	/// table of the Type 1 reader; WinAnsi and MacRoman go from their characters to names through
	/// the Adobe glyph list; Symbol and ZapfDingbats are the built-in encodings of their
	/// substitute fonts.
	/// </summary>
	internal static class EncodingGlyphNames
	{
		private static readonly Dictionary<string, string[]> tables = new Dictionary<string, string[]>();

		private static Dictionary<char, string> namesByCharacter;

		/// <summary>
		/// MacRomanEncoding names by code.
		/// </summary>
		internal static string[] MacRomanNames
		{
			get { return Table("/MacRomanEncoding"); }
		}

		/// <summary>
		/// StandardEncoding names by code, the default names of codes the encoding leaves unnamed.
		/// </summary>
		internal static string[] StandardNames
		{
			get { return Table("/StandardEncoding"); }
		}

		/// <summary>
		/// A copy of the names of the encoding, which the caller may change. An unknown encoding
		/// gives StandardEncoding.
		/// </summary>
		internal static string[] GetNames(string encodingName)
		{
			return (string[])Table(encodingName).Clone();
		}

		private static string[] Table(string encodingName)
		{
			lock (tables)
			{
				string[] names;
				if (tables.TryGetValue(encodingName, out names))
				{
					return names;
				}

				switch (encodingName)
				{
					case "/WinAnsiEncoding":
					case "/MacRomanEncoding":
						names = FromCharacters(Mivoza.Pdf.Core.Encodings.PdfEncoding.HideServer(encodingName));
						break;
					case "/Symbol":
					case "/ZapfDingbats":
						StandardFontProgram program = new StandardFontProgram();
						program.AttachCommand(encodingName);
						names = (string[])program.GlyphNames.Clone();
						break;
					case "/StandardEncoding":
						names = (string[])new Type1FontProgram().GlyphNames.Clone();
						break;
					default:
						names = Table("/StandardEncoding");
						break;
				}

				tables[encodingName] = names;
				return names;
			}
		}

		private static string[] FromCharacters(PdfEncoding encoding)
		{
			if (namesByCharacter == null)
			{
				namesByCharacter = new Dictionary<char, string>();
				foreach (KeyValuePair<string, char> entry in PdfAdobeGlyphList.GlyphNameTable)
				{
					string known;
					// Where several names share a character, the plain name (no "uni"/"afii" form)
					// and then the shorter one is kept.
					if (!namesByCharacter.TryGetValue(entry.Value, out known) || Better(entry.Key, known))
					{
						namesByCharacter[entry.Value] = entry.Key;
					}
				}
			}

			string[] names = new string[256];
			for (int code = 0; code < 256; code++)
			{
				string text = encoding.HideOptions(new byte[] { (byte)code });
				string name;
				if (!string.IsNullOrEmpty(text) && namesByCharacter.TryGetValue(text[0], out name))
				{
					names[code] = name;
				}
			}
			return names;
		}

		private static bool Better(string candidate, string known)
		{
			bool candidatePlain = !candidate.StartsWith("uni") && !candidate.StartsWith("afii");
			bool knownPlain = !known.StartsWith("uni") && !known.StartsWith("afii");
			if (candidatePlain != knownPlain)
			{
				return candidatePlain;
			}
			return candidate.Length < known.Length || (candidate.Length == known.Length && string.CompareOrdinal(candidate, known) < 0);
		}
	}
}
