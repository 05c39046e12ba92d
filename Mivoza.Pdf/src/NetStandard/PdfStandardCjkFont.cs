using System;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A standard CJK font (PdfStandardFontFace 100 and above): a Type0 font on a CIDFont of the
	/// Adobe CJK font packs, not embedded, written with a UCS-2 CMap. Characters below 0x7F are
	/// half width, all others full width.
	/// </summary>
	internal class PdfStandardCjkFont : PdfFont
	{
		private static readonly string[] baseFonts = new string[]
		{
			"HeiseiKakuGo-W5", "HeiseiMin-W3", "KozMinProVI-Regular", "HYGoThic-Medium",
			"HYSMyeongJo-Medium", "MHei-Medium", "MSung-Light", "STSong-Light"
		};
		/// <summary>
		/// orderings and cmaps are parallel to baseFonts and use the same index.
		/// </summary>
		private static readonly string[] orderings = new string[] { "Japan1", "Japan1", "Japan1", "Korea1", "Korea1", "CNS1", "CNS1", "GB1" };
		private static readonly string[] cmaps = new string[] { "/UniJIS-UCS2-H", "/UniJIS-UCS2-H", "/UniJIS-UCS2-H", "/UniKS-UCS2-H", "/UniKS-UCS2-H", "/UniCNS-UCS2-H", "/UniCNS-UCS2-H", "/UniGB-UCS2-H" };
		private static readonly string[] styles = new string[] { "", ",Bold", ",Italic", ",BoldItalic" };

		internal PdfStandardCjkFont(PdfStandardFontFace fontFace, double size)
		{
			Size = size;
			// Faces run from 100 in groups of four, one per base font. Face 109 gives index 2
			// (KozMinProVI-Regular) and style 1 (",Bold").
			int index = ((int)fontFace - 100) / 4;
			int style = ((int)fontFace - 100) % 4;
			string baseFont = "/" + baseFonts[index] + styles[style];

			PdfCosDictionary systemInfo = new PdfCosDictionary();
			systemInfo[PdfNames.Registry] = new PdfCosString("Adobe");
			systemInfo[PdfNames.Ordering] = new PdfCosString(orderings[index]);
			systemInfo[PdfNames.Supplement] = new PdfCosNumber(2);

			PdfCosDictionaryContainer descriptor = new PdfCosDictionaryContainer();
			descriptor[PdfNames.Type] = PdfNames.FontDescriptor;
			descriptor[PdfNames.FontName] = new PdfCosName(baseFont);
			// PDF font flags: 4 is Symbolic, 68 adds Italic (64), 262148 adds ForceBold (262144).
			// BoldItalic gets ForceBold but not Italic.
			descriptor[PdfNames.Flags] = new PdfCosNumber(style == 0 ? 4 : (style == 2 ? 68 : 262148));
			descriptor[PdfNames.FontBBox] = new PdfCosArray(-100, -150, 1100, 900);
			// Italic and BoldItalic get an angle of -11.
			descriptor[PdfNames.ItalicAngle] = new PdfCosNumber(style >= 2 ? -11 : 0);
			descriptor[PdfNames.Ascent] = new PdfCosNumber(880);
			descriptor[PdfNames.Descent] = new PdfCosNumber(-120);
			descriptor[PdfNames.CapHeight] = new PdfCosNumber(700);
			descriptor[PdfNames.StemV] = new PdfCosNumber(80);

			// CIDs 1 to 95 are 500 wide; all others take the default width of 1000.
			PdfCosArray widths = new PdfCosArray();
			widths.Add(new PdfCosNumber(1));
			widths.Add(new PdfCosNumber(95));
			widths.Add(new PdfCosNumber(500));

			PdfCosDictionaryContainer cidFont = new PdfCosDictionaryContainer();
			cidFont[PdfNames.Type] = PdfNames.Font;
			cidFont[PdfNames.Subtype] = new PdfCosName("/CIDFontType0");
			cidFont[PdfNames.BaseFont] = new PdfCosName(baseFont);
			cidFont[PdfNames.CIDSystemInfo] = systemInfo;
			cidFont[PdfNames.FontDescriptor] = descriptor;
			cidFont[PdfNames.DW] = new PdfCosNumber(1000);
			cidFont[PdfNames.W] = widths;

			PdfCosArray descendants = new PdfCosArray();
			descendants.Add(cidFont);

			PdfCosDictionaryContainer font = new PdfCosDictionaryContainer();
			font[PdfNames.Type] = PdfNames.Font;
			font[PdfNames.Subtype] = PdfNames.Type0;
			// The Type0 name is the CIDFont name, a hyphen, then the CMap name without its slash,
			// for example "/STSong-Light-UniGB-UCS2-H".
			font[PdfNames.BaseFont] = new PdfCosName(baseFont + "-" + cmaps[index].Substring(1));
			font[PdfNames.Encoding] = new PdfCosName(cmaps[index]);
			font[PdfNames.DescendantFonts] = descendants;
			FontDictionary = font;

			encoding = Ucs2Encoding.FreePlugin;
			fontMetrics = new PdfFontMetrics(baseFonts[index] + styles[style], 880, -120, 0, 700, 500, 80, 0, 1000, 1000, new double[] { -100, -150, 1100, 900 });
		}

		/// <summary>
		/// Width of a character in thousandths of the font size.
		/// </summary>
		internal double OpenDialog(char character)
		{
			// Matches the W array and the default width: 500 below 0x7F, 1000 from 0x7F up.
			return character < 0x7F ? 500 : 1000;
		}

		internal override double GetCharWidth(char character)
		{
			return OpenDialog(character);
		}

		internal override double Ascent
		{
			// Uses the cap height of 700, not the ascent of 880: size 10 gives 7.
			get { return Size * 700 / 1000; }
		}

		internal override double LineSpacing
		{
			// Line spacing equals the font size.
			get { return Size; }
		}

		internal override bool IsSimpleFont
		{
			get { return false; }
		}

		/// <summary>
		/// The text as a hex string of UCS-2 codes.
		/// </summary>
		internal override byte[] EncodeText(string text, bool kerning)
		{
			// The bytes are a hex literal, brackets included: "AB" becomes "<00410042>". A
			// character outside the BMP gives two surrogate codes.
			StringBuilder sb = new StringBuilder("<");
			for (int i = 0; i < text.Length; i++)
			{
				sb.Append(((int)text[i]).ToString("X4", CultureInfo.InvariantCulture));
			}
			sb.Append('>');
			return PdfWinAnsiEncoding.FreePlugin.DetachDatabase(sb.ToString());
		}
	}
}
