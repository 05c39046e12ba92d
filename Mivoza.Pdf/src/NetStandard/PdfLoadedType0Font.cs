/*
 * Reads a composite font's first descendant font once, at construction, and answers later width
 * and height queries from what it read. LoadFontInfo fills the widths map and defaultWidth from
 * the descendant's W and DW entries, and builds the metrics from its descriptor. GetCharWidth then
 * looks characters up in that map. EncodeText writes text as a parenthesized literal string
 * through UCS-2 encoding.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Composite font built from existing Type0/TrueType descendant for CID system font substitution.
	/// </summary>
	class PdfLoadedType0Font : PdfFont
	{
		/// <summary>
		/// Maps a character code to its width as given in the W array.
		/// </summary>
		Dictionary<int, int> widths;
		int defaultWidth;

		internal PdfLoadedType0Font(PdfCosDictionary fontDictionary)
		{
			FontDictionary = fontDictionary;
			widths = new Dictionary<int, int>();
			// Set before LoadFontInfo so that 1000 stays in place when the descendant has no DW
			// entry.
			defaultWidth = 1000;
			LoadFontInfo();
		}

		internal override double Ascent
		{
			get
			{
				double ascent = 750;

				// type 0 font
				PdfCosDictionary descriptor = null;
				{
					descriptor = (((FontDictionary[PdfNames.DescendantFonts] as PdfCosArray)[0] as PdfCosDictionary)[PdfNames.FontDescriptor] as PdfCosDictionary);
				}

				// Unlike the TrueType font, CapHeight is tried before Ascent; 750 is the fallback.
				// For example, Size 12 with CapHeight 700 gives 12 * 700 / 1000 = 8.4.
				ascent = descriptor.GetKeyValueAsNumber(PdfNames.CapHeight, -1);

				if (ascent < 0)
				{
					ascent = descriptor.GetKeyValueAsNumber(PdfNames.Ascent, -1);

					if (ascent < 0)
					{
						ascent = 750;
					}
				}

				return (Size * ascent) / 1000;
			}
		}

		internal override double LineSpacing => Size;

		internal override bool IsSimpleFont => false;

		void LoadFontInfo()
		{
			/// mount widths
			PdfCosDictionary descriptor = null;
			PdfCosArray descendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
			if (descendantFonts != null)
			{
				PdfCosDictionary cidFont = descendantFonts[0] as PdfCosDictionary;
				if (cidFont != null)
				{
					defaultWidth = cidFont.GetKeyValueAsInt(PdfNames.DW, 1000);
					PdfCosArray widthArray = cidFont[PdfNames.W] as PdfCosArray;
					if (widthArray != null)
					{
						PdfCosArray rangeWidths = null;
						int count = widthArray.Length;
						int index = 0;
						while (index < count)
						{
							int firstCode = (int)widthArray.GetElementAsNumber(index);

							// A W entry has one of two forms: a start code followed by an array,
							// or a first code, a last code and one width.
							rangeWidths = widthArray[index + 1] as PdfCosArray;
							if (rangeWidths != null)
							{
								int rangeLength = rangeWidths.Length;
								for (int j = 0; j < rangeLength; j++)
								{
									var width = (int)rangeWidths.GetElementAsNumber(j);
									// For example, 3 [500 600] gives code 3 width 500 and code 4
									// width 600. A later entry for the same code overwrites an
									// earlier one.
									widths[firstCode + j] = width;
								}
								index += 2;
							}
							else
							{
								// widths are looked up by character code, so only that range is kept
								int lastCode = Math.Min((int)widthArray.GetElementAsNumber(index + 1), (int)char.MaxValue);
								// Ranges are clamped to the char domain, so a range like 0..100000
								// fills only 0..65535 and never loops past what GetCharWidth can ask
								// for.
								var width = (int)widthArray.GetElementAsNumber(index + 2);
								for (int j = Math.Max(firstCode, (int)char.MinValue); j <= lastCode; j++)
								{
									// For example, 10 12 250 gives codes 10, 11 and 12 width 250
									// each.
									widths[j] = width;
								}
								index += 3;
							}
						}
					}

					descriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
			}

			// Metrics are built only when the descendant has a descriptor; a missing FontBBox
			// becomes all zeros.
			if (descriptor != null)
			{
				var fontName = PdfSyntaxHelper.UnescapeName(descriptor.GetKeyValueAsString(PdfNames.FontName, "/").Substring(1));
				var bbox = descriptor[PdfNames.FontBBox] as PdfCosArray;
				if (bbox == null)
				{
					bbox = new PdfCosArray(new double[] { 0, 0, 0, 0 });
				}

				double ascent = descriptor.GetKeyValueAsNumber(PdfNames.Ascent, 0);
				double descent = descriptor.GetKeyValueAsNumber(PdfNames.Descent, 0);
				double leading = descriptor.GetKeyValueAsNumber(PdfNames.Leading, 0);
				double capHeight = descriptor.GetKeyValueAsNumber(PdfNames.CapHeight, 0);
				double xHeight = descriptor.GetKeyValueAsNumber(PdfNames.XHeight, 0);
				double stemV = descriptor.GetKeyValueAsNumber(PdfNames.StemV, 0);
				double stemH = descriptor.GetKeyValueAsNumber(PdfNames.StemH, 0);
				double avgWidth = descriptor.GetKeyValueAsNumber(PdfNames.AvgWidth, 0);
				double maxWidth = descriptor.GetKeyValueAsNumber(PdfNames.MaxWidth, 0);
				fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, bbox.ToDoubleArray());
			}
		}

		internal override byte[] EncodeText(string text, bool kerning)
		{
			// The kerning flag is ignored, so no position adjustments are written.
			text = $"({EscapeLiteralString(text)})";
			return Ucs2Encoding.FreePlugin.DetachDatabase(text);
		}

		internal override double GetCharWidth(char ch)
		{
			int result = defaultWidth;
			if (!widths.TryGetValue(ch, out result))
			{
				// TryGetValue sets the out value to 0 on a miss, so the default width has to be
				// assigned again.
				result = defaultWidth;
			}

			return result;
		}
	}
}
