/*
 * Represents a base font selected by an enum face, or a CJK font when the face's numeric value is
 * 100 or more. It keeps three things in step: the PDF font dictionary, the text encoding and the
 * metrics. CreateFontDictionary sets all three and decides between the built-in tables and a
 * PdfStandardCjkFont held in _embeddedType1Font; InitFontMetrics reads that same field, so it must
 * run after the choice. Bold and Italic are derived from the face, and setting them switches to
 * the matching face through FontFace, which rebuilds everything.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	public class PdfStandardFont : PdfFont
	{
		PdfStandardFontFace _fontFace;
		/// <summary>
		/// Null for faces below 100. When set, it supplies widths, ascent, line spacing,
		/// simple-font status, metrics and text encoding.
		/// </summary>
		PdfStandardCjkFont _embeddedType1Font;

		/// <summary>
		/// Builds a font from an existing dictionary by matching /BaseFont against the base-font
		/// names; a missing or unmatched name leaves the face at the enum's default value. The
		/// dictionary is kept as given and no CJK font is created here, so the built-in tables
		/// always apply.
		/// </summary>
		internal PdfStandardFont(PdfCosDictionary dictionary)
		{
			FontDictionary = dictionary;

			string baseFont = dictionary.GetKeyValueAsString("/BaseFont", null);

			if (baseFont == "/Helvetica")
			{
				_fontFace = PdfStandardFontFace.Helvetica;
			}
			else if (baseFont == "/Helvetica-Bold")
			{
				_fontFace = PdfStandardFontFace.HelveticaBold;
			}
			else if (baseFont == "/Helvetica-Oblique")
			{
				_fontFace = PdfStandardFontFace.HelveticaItalic;
			}
			else if (baseFont == "/Helvetica-BoldOblique")
			{
				_fontFace = PdfStandardFontFace.HelveticaBoldItalic;
			}
			else if (baseFont == "/Times-Roman")
			{
				_fontFace = PdfStandardFontFace.TimesRoman;
			}
			else if (baseFont == "/Times-Bold")
			{
				_fontFace = PdfStandardFontFace.TimesRomanBold;
			}
			else if (baseFont == "/Times-Italic")
			{
				_fontFace = PdfStandardFontFace.TimesRomanItalic;
			}
			else if (baseFont == "/Times-BoldItalic")
			{
				_fontFace = PdfStandardFontFace.TimesRomanBoldItalic;
			}
			else if (baseFont == "/Courier")
			{
				_fontFace = PdfStandardFontFace.Courier;
			}
			else if (baseFont == "/Courier-Bold")
			{
				_fontFace = PdfStandardFontFace.CourierBold;
			}
			else if (baseFont == "/Courier-Oblique")
			{
				_fontFace = PdfStandardFontFace.CourierItalic;
			}
			else if (baseFont == "/Courier-BoldOblique")
			{
				_fontFace = PdfStandardFontFace.CourierBoldItalic;
			}
			else if (baseFont == "/Symbol")
			{
				_fontFace = PdfStandardFontFace.Symbol;
			}
			else if (baseFont == "/ZapfDingbats")
			{
				_fontFace = PdfStandardFontFace.ZapfDingbats;
			}

			// Only the metrics are built here; this constructor does not assign the encoding.
			InitFontMetrics();
		}

		/// <summary>
		/// Defaults to Helvetica at size 10.
		/// </summary>
		public PdfStandardFont() : this(PdfStandardFontFace.Helvetica, 10)
		{
		}

		public PdfStandardFont(PdfStandardFontFace fontFace, double size)
		{
			// Size must be set before CreateFontDictionary runs, because faces of 100 and up pass
			// it to PdfStandardCjkFont.
			Size = size;

			_fontFace = fontFace;

			Underline = false;
			Strikethrough = false;

			FontDictionary = CreateFontDictionary();
		}

		/// <summary>
		/// Copies another font's face and style flags but builds its own dictionary, encoding and
		/// metrics. Italic and Bold are assigned while the face already matches the source font, so
		/// their setters leave the face unchanged.
		/// </summary>
		public PdfStandardFont(PdfStandardFont font)
		{
			Size = font.Size;
			_fontFace = font.FontFace;
			Italic = font.Italic;
			Bold = font.Bold;
			Underline = font.Underline;
			Strikethrough = font.Strikethrough;

			FontDictionary = CreateFontDictionary();
		}

		public PdfStandardFontFace FontFace
		{
			get
			{
				return _fontFace;
			}
			set
			{
				// The dictionary, encoding and metrics are rebuilt only when the face actually
				// changes.
				if (_fontFace != value)
				{
					_fontFace = value;
					FontDictionary = CreateFontDictionary();
				}
			}
		}

		/// <summary>
		/// Reports false only for the eight listed faces; every other face, including any value of
		/// 100 or more, reports true.
		/// </summary>
		public override bool Bold
		{
			get
			{
				var temp = true;

				switch (_fontFace)
				{
					case PdfStandardFontFace.Helvetica:
					case PdfStandardFontFace.HelveticaItalic:
					case PdfStandardFontFace.TimesRoman:
					case PdfStandardFontFace.TimesRomanItalic:
					case PdfStandardFontFace.Courier:
					case PdfStandardFontFace.CourierItalic:
					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
						temp = false;
						break;
				}

				return temp;
			}
			set
			{
				// The base value is stored even when the face cannot change, as with Symbol and
				// ZapfDingbats.
				base.Bold = value;

				PdfStandardFontFace newFace = _fontFace;

				// Swaps to the bold or regular twin of the face and keeps its slant.
				// HelveticaItalic with true becomes HelveticaBoldItalic, and TimesRomanBold with
				// false becomes TimesRoman; faces with no twin stay as they are.
				switch (_fontFace)
				{
					case PdfStandardFontFace.Helvetica:
						if (value)
							newFace = PdfStandardFontFace.HelveticaBold;
						break;
					case PdfStandardFontFace.HelveticaBold:
						if (!value)
							newFace = PdfStandardFontFace.Helvetica;
						break;
					case PdfStandardFontFace.HelveticaItalic:
						if (value)
							newFace = PdfStandardFontFace.HelveticaBoldItalic;
						break;
					case PdfStandardFontFace.HelveticaBoldItalic:
						if (!value)
							newFace = PdfStandardFontFace.HelveticaItalic;
						break;
					case PdfStandardFontFace.Courier:
						if (value)
							newFace = PdfStandardFontFace.CourierBold;
						break;
					case PdfStandardFontFace.CourierBold:
						if (!value)
							newFace = PdfStandardFontFace.Courier;
						break;
					case PdfStandardFontFace.CourierItalic:
						if (value)
							newFace = PdfStandardFontFace.CourierBoldItalic;
						break;
					case PdfStandardFontFace.CourierBoldItalic:
						if (!value)
							newFace = PdfStandardFontFace.CourierItalic;
						break;
					case PdfStandardFontFace.TimesRoman:
						if (value)
							newFace = PdfStandardFontFace.TimesRomanBold;
						break;
					case PdfStandardFontFace.TimesRomanBold:
						if (!value)
							newFace = PdfStandardFontFace.TimesRoman;
						break;
					case PdfStandardFontFace.TimesRomanItalic:
						if (value)
							newFace = PdfStandardFontFace.TimesRomanBoldItalic;
						break;
					case PdfStandardFontFace.TimesRomanBoldItalic:
						if (!value)
							newFace = PdfStandardFontFace.TimesRomanItalic;
						break;
					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
						newFace = _fontFace;
						break;
				}

				// Assigning through FontFace rather than the field rebuilds the dictionary,
				// encoding and metrics for the new face.
				if (newFace != _fontFace)
				{
					FontFace = newFace;
				}
			}
		}

		/// <summary>
		/// Like Bold, this reports false only for the eight listed faces.
		/// </summary>
		public override bool Italic
		{
			get
			{
				var temp = true;

				switch (_fontFace)
				{
					case PdfStandardFontFace.Helvetica:
					case PdfStandardFontFace.HelveticaBold:
					case PdfStandardFontFace.TimesRoman:
					case PdfStandardFontFace.TimesRomanBold:
					case PdfStandardFontFace.Courier:
					case PdfStandardFontFace.CourierBold:
					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
						temp = false;
						break;
				}

				return temp;
			}
			set
			{
				base.Italic = value;

				PdfStandardFontFace newFace = _fontFace;

				// Swaps to the italic or upright twin of the face and keeps its weight; for
				// example, CourierBold with true becomes CourierBoldItalic.
				switch (_fontFace)
				{
					case PdfStandardFontFace.Helvetica:
						if (value)
							newFace = PdfStandardFontFace.HelveticaItalic;
						break;
					case PdfStandardFontFace.HelveticaBold:
						if (value)
							newFace = PdfStandardFontFace.HelveticaBoldItalic;
						break;
					case PdfStandardFontFace.HelveticaItalic:
						if (!value)
							newFace = PdfStandardFontFace.Helvetica;
						break;
					case PdfStandardFontFace.HelveticaBoldItalic:
						if (!value)
							newFace = PdfStandardFontFace.HelveticaBold;
						break;
					case PdfStandardFontFace.Courier:
						if (value)
							newFace = PdfStandardFontFace.CourierItalic;
						break;
					case PdfStandardFontFace.CourierBold:
						if (value)
							newFace = PdfStandardFontFace.CourierBoldItalic;
						break;
					case PdfStandardFontFace.CourierItalic:
						if (!value)
							newFace = PdfStandardFontFace.Courier;
						break;
					case PdfStandardFontFace.CourierBoldItalic:
						if (!value)
							newFace = PdfStandardFontFace.CourierBold;
						break;
					case PdfStandardFontFace.TimesRoman:
						if (value)
							newFace = PdfStandardFontFace.TimesRomanItalic;
						break;
					case PdfStandardFontFace.TimesRomanBold:
						if (value)
							newFace = PdfStandardFontFace.TimesRomanBoldItalic;
						break;
					case PdfStandardFontFace.TimesRomanItalic:
						if (!value)
							newFace = PdfStandardFontFace.TimesRoman;
						break;
					case PdfStandardFontFace.TimesRomanBoldItalic:
						if (!value)
							newFace = PdfStandardFontFace.TimesRomanBold;
						break;
					case PdfStandardFontFace.Symbol:
					case PdfStandardFontFace.ZapfDingbats:
						newFace = _fontFace;
						break;
				}

				if (newFace != _fontFace)
				{
					FontFace = newFace;
				}
			}
		}

		/// <summary>
		/// For built-in faces, DetachDatabase turns the char into bytes. The first byte is the
		/// code, and the face value serves as the index of the width table. The width is returned
		/// unscaled by Size. For a CJK font, its OpenDialog supplies the width.
		/// </summary>
		internal override double GetCharWidth(char charValue)
		{

			if (_embeddedType1Font == null)
			{
				byte[] buf = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(charValue.ToString());

				return StandardFontMetrics.Widths[(int)_fontFace][buf[0]];
			}
			else
			{
				return _embeddedType1Font.OpenDialog(charValue);
			}
		}

		internal override double Ascent
		{
			get
			{
				// Built-in faces use the cap height table, not the ascent table, scaled by Size
				// over 1000: size 10 with a cap height of 700 gives 7.
				return _embeddedType1Font == null ? Size  * StandardFontMetrics.CapHeight[(int)_fontFace] / 1000 : _embeddedType1Font.Ascent;
			}
		}

		internal override double LineSpacing
		{
			get
			{
				// Built-in faces use the font size itself as the line spacing.
				return _embeddedType1Font == null ? Size : _embeddedType1Font.LineSpacing;
			}
		}

		internal override bool IsSimpleFont
		{
			get
			{
				// Built-in faces are always simple fonts; a CJK font reports its own value.
				return _embeddedType1Font == null ? true : _embeddedType1Font.IsSimpleFont;
			}
		}

		private PdfCosDictionaryContainer CreateFontDictionary()
		{
			PdfCosDictionaryContainer dictionary = null;
			int fontIndex = (int)_fontFace;
			// Faces below 100 get a Type1 dictionary that names the base font. Only faces below 12
			// get an /Encoding WinAnsiEncoding entry, but every face below 100 encodes text with
			// PdfWinAnsiEncoding. Faces of 100 and up take their dictionary from a new
			// PdfStandardCjkFont and use Ucs2Encoding.
			if (fontIndex < 100)
			{
				dictionary = new PdfCosDictionaryContainer
				{
					[PdfNames.Type] = PdfNames.Font,
					[PdfNames.Subtype] = PdfNames.Type1
				};
				if (fontIndex < 12)
				{
					dictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
				}

				dictionary[PdfNames.BaseFont] = new PdfCosName(StandardFontMetrics.FontNames[fontIndex]);

				encoding = new PdfWinAnsiEncoding();
				// Drops any CJK font left from an earlier face, so the other members switch back
				// to the built-in tables.
				_embeddedType1Font = null;
			}
			else
			{
				_embeddedType1Font = new PdfStandardCjkFont(_fontFace, Size);
				dictionary = _embeddedType1Font.FontDictionary as PdfCosDictionaryContainer;
				encoding = new Ucs2Encoding();
			}

			// This call must follow the assignment of _embeddedType1Font, because InitFontMetrics
			// branches on that field.
			InitFontMetrics();

			return dictionary;
		}

		private void InitFontMetrics()
		{
			if (_embeddedType1Font == null)
			{
				int fontIndex = (int)_fontFace;
				// Removes the first character, the slash the stored PDF name begins with; leading,
				// stems and maximum width are 0.
				string name = StandardFontMetrics.FontNames[fontIndex].Substring(1);
				double[] boundingBox = StandardFontMetrics.BoundingBox[fontIndex];
				double ascent = StandardFontMetrics.Ascent[fontIndex];
				double descent = StandardFontMetrics.Descent[fontIndex];
				double leading = 0;
				double capHeight = StandardFontMetrics.CapHeight[fontIndex];
				double xHeight = StandardFontMetrics.XHeight[fontIndex];

				double stemV = 0;
				double stemH = 0;
				double averageWidth = StandardFontMetrics.AverageWidth[fontIndex];
				double maxWidth = 0;

				// Metrics are built fresh for each face from the StandardFontMetrics tables at the
				// face's index.
				fontMetrics = new PdfFontMetrics(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, boundingBox);
			}
			else
			{
				fontMetrics = _embeddedType1Font.Metrics;
			}
		}

		/// <summary>
		/// For built-in faces, the escaped text is wrapped in parentheses as a PDF literal string
		/// and the whole string is encoded with DetachDatabase; only the CJK font receives attach.
		/// </summary>
		internal override byte[] EncodeText(string text, bool attach)
		{
			if (_embeddedType1Font == null)
			{
				text = "(" + EscapeLiteralString(text) + ")";
				return PdfWinAnsiEncoding.FreePlugin.DetachDatabase(text);
			}
			else
			{
				return _embeddedType1Font.EncodeText(text, attach);
			}
		}
	}
}
