using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Font program for the 14 standard fonts and their common aliases (Arial, Times New Roman,
	/// Courier New ...). No PDF embeds them, so the program is a metric-compatible Type 1 font of
	/// this machine: the URW base 35 fonts (Debian package fonts-urw-base35), looked up by file
	/// name under the system font folders.
	/// </summary>
	internal class StandardFontProgram : Type1FontProgram
	{
		/// <summary>
		/// Folders searched for the substitute font files, with their subfolders.
		/// </summary>
		private static readonly string[] fontFolders = new string[] { "/usr/share/fonts", "/usr/local/share/fonts" };

		/// <summary>
		/// The substitute file of each standard face, in the order of the standard font names.
		/// </summary>
		private static readonly string[] fontFiles = new string[]
		{
			"NimbusSans-Regular", "NimbusSans-Bold", "NimbusSans-Italic", "NimbusSans-BoldItalic",
			"NimbusRoman-Regular", "NimbusRoman-Bold", "NimbusRoman-Italic", "NimbusRoman-BoldItalic",
			"NimbusMonoPS-Regular", "NimbusMonoPS-Bold", "NimbusMonoPS-Italic", "NimbusMonoPS-BoldItalic",
			"StandardSymbolsPS", "D050000L"
		};

		private static readonly Dictionary<string, string> foundFiles = new Dictionary<string, string>();

		internal StandardFontProgram()
		{
		}

		/// <summary>
		/// True when the name is one of the standard fonts or an alias the standard fonts stand in
		/// for.
		/// </summary>
		internal static bool CheckPath(string fontName)
		{
			return StandardFace(fontName) >= 0;
		}

		/// <summary>
		/// Loads the substitute program of the named font. Symbol and ZapfDingbats are marked
		/// symbolic and keep their own encoding; the others are non-symbolic.
		/// </summary>
		internal void AttachCommand(string fontName)
		{
			int face = StandardFace(fontName);
			if (face < 0)
			{
				face = ClosestFace(fontName);
			}

			this.SortFile = face == 12 ? "Symbol" : (face == 13 ? "ZapfDingbats" : StandardFontMetrics.FontNames[face].Substring(1));
			// Font descriptor flags: 4 symbolic, 32 non-symbolic.
			this.Flags = face >= 12 ? 4 : 32;

			string path = FindFontFile(fontFiles[face]);
			if (path != null)
			{
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					this.AttachCommand(stream);
				}
			}

			this.glyphNames = (string[])base.GlyphNames.Clone();
		}

		/// <summary>
		/// Glyph names by code: those of the encoding the PDF gives the font once set, before
		/// that the substitute program's built-in encoding.
		/// </summary>
		internal override string[] GlyphNames
		{
			get { return this.glyphNames; }
		}

		/// <summary>
		/// Widths of the codes 0-255 of a standard font as code, code, width triples, for the
		/// glyph names the font's encoding gives them. Fonts other than the standard ones are
		/// measured as Helvetica.
		/// </summary>
		internal static int[] SelectSelection(string baseFont, string[] glyphNames)
		{
			int face = StandardFace(baseFont);
			if (face < 0)
			{
				face = 0;
			}

			Dictionary<char, int> widthsByCharacter = face < 8 ? StandardFontMetrics.GetCharacterWidths(face) : null;
			List<int> ranges = new List<int>();

			for (int code = 0; code < 256; code++)
			{
				int width = 0;
				string name = glyphNames != null && code < glyphNames.Length ? glyphNames[code] : null;

				if (face >= 12)
				{
					// Symbol and ZapfDingbats are measured in their built-in encoding.
					width = StandardFontMetrics.Widths[face][code];
				}
				else if (face >= 8)
				{
					width = (name != null && name != ".notdef") ? 600 : 0;
				}
				else if (name != null)
				{
					int unicode = PdfAdobeGlyphList.LookupGlyphCode(name);
					if (unicode > 0 && widthsByCharacter.ContainsKey((char)unicode))
					{
						width = widthsByCharacter[(char)unicode];
					}
				}

				if (width > 0)
				{
					ranges.Add(code);
					ranges.Add(code);
					ranges.Add(width);
				}
			}

			return ranges.ToArray();
		}

		/// <summary>
		/// Index of the standard face (0-13) that the name means, or -1.
		/// </summary>
		private static int StandardFace(string fontName)
		{
			string name = NormalizeName(fontName);
			int style = Style(name);

			if (name.StartsWith("Helvetica") || name.StartsWith("Arial"))
			{
				return style;
			}
			if (name.StartsWith("Times"))
			{
				return 4 + style;
			}
			if (name.StartsWith("Courier"))
			{
				return 8 + style;
			}
			if (name == "Symbol" || name.StartsWith("Symbol,") || name.StartsWith("SymbolMT"))
			{
				return 12;
			}
			if (name.StartsWith("ZapfDingbats") || name.StartsWith("Dingbats"))
			{
				return 13;
			}

			return -1;
		}

		/// <summary>
		/// Face for a font that is not a standard one: serif and monospaced names get Times and
		/// Courier, all others Helvetica, in the style the name gives.
		/// </summary>
		private static int ClosestFace(string fontName)
		{
			string name = NormalizeName(fontName);
			string lower = name.ToLowerInvariant();
			int style = Style(name);

			if (lower.Contains("mono") || lower.Contains("courier") || lower.Contains("consol") || lower.Contains("typewriter"))
			{
				return 8 + style;
			}
			if ((lower.Contains("serif") && !lower.Contains("sans")) || lower.Contains("roman") || lower.Contains("times") || lower.Contains("garamond") || lower.Contains("georgia") || lower.Contains("cambria") || lower.Contains("book"))
			{
				return 4 + style;
			}
			return style;
		}

		/// <summary>
		/// 0 regular, 1 bold, 2 italic, 3 bold italic (the order of each standard family).
		/// </summary>
		private static int Style(string name)
		{
			bool bold = name.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Black", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Heavy", StringComparison.OrdinalIgnoreCase) >= 0;
			bool italic = name.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0;
			return (bold ? 1 : 0) + (italic ? 2 : 0);
		}

		/// <summary>
		/// Drops the leading slash, a subset tag such as "ABCDEF+" and spaces.
		/// </summary>
		private static string NormalizeName(string fontName)
		{
			string name = fontName ?? "";
			if (name.StartsWith("/"))
			{
				name = name.Substring(1);
			}
			int plus = name.IndexOf('+');
			if (plus == 6)
			{
				name = name.Substring(7);
			}
			return name.Replace(" ", "").Replace("#20", "");
		}

		/// <summary>
		/// Full path of the Type 1 file with this base name under the font folders, or null.
		/// </summary>
		private static string FindFontFile(string baseName)
		{
			lock (foundFiles)
			{
				string path;
				if (foundFiles.TryGetValue(baseName, out path))
				{
					return path;
				}

				path = null;
				foreach (string folder in fontFolders)
				{
					if (!Directory.Exists(folder))
					{
						continue;
					}
					foreach (string extension in new string[] { ".t1", ".pfa", ".pfb" })
					{
						string[] files = Directory.GetFiles(folder, baseName + extension, SearchOption.AllDirectories);
						if (files.Length > 0)
						{
							path = files[0];
							break;
						}
					}
					if (path != null)
					{
						break;
					}
				}

				foundFiles[baseName] = path;
				return path;
			}
		}
	}
}
