using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Simple font built from TrueType file (.ttf).
	/// </summary>
	public class PdfTrueTypeFont : PdfFont
	{
		/// <summary>
		/// Null when the font came from a document without parsing its font file; many paths then
		/// fall back to widthRanges or to encoding.
		/// </summary>
		OtfFont otfFont;
		internal OtfFeatureOptions parentGenerator;
		/// <summary>
		/// Flat triples (first code, last code, width); GetCharWidth steps through them three at a
		/// time.
		/// </summary>
		private ushort[] widthRanges;
		protected bool enableTextCopy;

		// system or subset
		bool subsetEnabled;
		// subset tag or family name
		string fontName;

		// font from reader
		internal PdfTrueTypeFont(PdfCosDictionary fontDictionary, bool loadFontFile)
		{
			// A default context that carries no custom table tags.
			parentGenerator = new OtfFeatureOptions();
			FontDictionary = fontDictionary;

			/// load descriptor
			var descriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			if (descriptor != null)
			{
				PdfCosStream fontFile = descriptor[PdfNames.FontFile2] as PdfCosStream;
				// With loadFontFile false, or no FontFile2, only the name is taken from BaseFont
				// and any "ABCDEF+" subset prefix is dropped.
				if (fontFile != null && loadFontFile)
				{
					OtfStreamParser parser = new OtfStreamParser(fontFile.DecodedStream, 0, null);
					otfFont = parser.LoadFont();
					fontName = otfFont.Family;
				}
				else
				{
					fontName = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "/").Substring(1);
					int plusIndex = fontName.IndexOf("+");
					if (plusIndex != -1)
					{
						fontName = fontName.Substring(plusIndex + 1);
					}
				}
			}

			var encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;

			// base encoding
			// (Name in Differences and built-in Encodings)

			if (encodingName == null)
			{
				var encodingDictionary = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;
				if (encodingDictionary != null)
				{
					encodingName = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
				}
			}

			// map code to glyph not based on encoding for TrueType
			var baseEncoding = encodingName != null ? encodingName.Value : "";
			// An empty name is passed when no encoding name is found, either directly or as
			// BaseEncoding.
			encoding = PdfEncoding.HideServer(baseEncoding);

			enableTextCopy = true;
			// Must run after FontDictionary is set, because widths and metrics are read from it.
			InitializeMetrics();
		}

		internal PdfTrueTypeFont(string path, int index, double size, bool embed, bool isUnicode, OtfFeatureOptions context)
		{
			// The file is closed once parsing ends, so the parser must have read everything it
			// needs by then.
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				InitializeFromStream(stream, index, size, embed, isUnicode, context);
			}
		}

		internal PdfTrueTypeFont(Stream stream, int index, double size, bool embed, bool isUnicode, OtfFeatureOptions context)
		{
			InitializeFromStream(stream, index, size, embed, isUnicode, context);
		}

		// construct a new instance of existing PdfTrueTypeFont
		internal PdfTrueTypeFont(PdfTrueTypeFont font)
		{
			Size = font.Size;
			otfFont = font.OpenTypeFont;
			FontDictionary = font.FontDictionary;
			fontMetrics = font.fontMetrics;
			widthRanges = font.widthRanges;
			encoding = font.FontEncoding;
			enableTextCopy = font.enableTextCopy;
			// The clone gets a new default context instead of sharing the source's; kerning
			// therefore depends on that default context.
			parentGenerator = new OtfFeatureOptions();
		}

		/// <summary>
		/// OpenType font which is loaded if options permit.
		/// </summary>
		internal OtfFont OpenTypeFont
		{
			get { return otfFont; }
			set { otfFont = value; }
		}

		/// <summary>
		/// True if this font has kerning information and requested to apply this information.
		/// </summary>
		internal override bool AppliesKerning => parentGenerator != null && parentGenerator.HasKern && otfFont != null && otfFont.Tables.ContainsKey(OtfTableTag.Kern);

		internal bool JoinPackage
		{
			get { return subsetEnabled; }
			set
			{
				// Set only while subsetting is on, so once turned off it can never be turned back
				// on.
				if (subsetEnabled)
				{
					subsetEnabled = value;
					// Requires otfFont, which is always set when subsetEnabled is true, because
					// only InitializeFromOtfFont turns it on.
					otfFont.AllowGrowth = subsetEnabled;
					if (!subsetEnabled)
					{
						// update names to subset name.
						string baseFont = FontDictionary.GetKeyValueAsString(PdfNames.BaseFont, string.Empty);
						// truncate 'subset' prefix:
						int plusIndex = baseFont.IndexOf("+");
						if (plusIndex >= 0)
						{
							// The name keeps its leading slash, so the stored name stays "/Family"
							// and not "Family".
							baseFont = "/" + baseFont.Substring(plusIndex + 1);
						}
						FontDictionary[PdfNames.BaseFont] = new PdfCosName(baseFont);
						FontDictionary[PdfNames.Name] = new PdfCosName(baseFont);
					}
				}
			}
		}

		/// <summary>
		/// Ascent scaled to Size, tried in this order: Ascent, CapHeight, then 750 units. For
		/// example, Size 10 with Ascent 900 gives 9.
		/// </summary>
		internal override double Ascent
		{
			get
			{
				double ascent = 750;

				PdfCosDictionary descriptor = null;
				if (IsSimpleFont)
				{
					descriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
				else
				{
					// Type0 fonts keep the descriptor on the first descendant; this throws if that
					// chain is missing.
					descriptor = (((FontDictionary[PdfNames.DescendantFonts] as PdfCosArray)[0] as PdfCosDictionary)[PdfNames.FontDescriptor] as PdfCosDictionary);
				}

				ascent = descriptor.GetKeyValueAsNumber(PdfNames.Ascent, -1);

				if (ascent < 0)
				{
					ascent = descriptor.GetKeyValueAsNumber(PdfNames.CapHeight, -1);

					if (ascent < 0)
					{
						ascent = 750;
					}
				}

				return (Size * ascent) / 1000;
			}
		}

		internal override double LineSpacing
		{
			get
			{
				double height = Size;
				double fullHeight = this.fontMetrics.Ascent + System.Math.Abs(fontMetrics.Descent);

				// Grows the height only when ascent plus the absolute descent exceeds the em. For
				// example, 900 and -300 give 1200, so Size 10 becomes 12.
				if (fullHeight > 1000)
				{
					height = (fullHeight / 1000d) * Size;
				}

				return height;
			}
		}

		/// <summary>
		/// True only for the simple TrueType subtype; Type0 fonts return false.
		/// </summary>
		internal override bool IsSimpleFont => FontDictionary.GetKeyValueAsString(PdfNames.Subtype, "") == PdfNames.TrueType;

		public string Name => fontName;

		private void InitializeFromStream(Stream stream, int index, double size, bool embed, bool isUnicode, OtfFeatureOptions context)
		{
			Size = size;

			if (context == null)
			{
				// empty context if required
				context = new OtfFeatureOptions();
			}

			parentGenerator = context;

			// check if custom context is required
			OtfTableTag[] tableTags = OtfParser.variableToken;
			if (parentGenerator != null)
			{
				// Custom tags are appended after the default set so that the parser also loads
				// those tables.
				OtfTableTag[] customTags = parentGenerator.GetTableTags();
				if (customTags.Length > 0)
				{
					OtfTableTag[] allTags = new OtfTableTag[tableTags.Length + customTags.Length];
					Array.Copy(tableTags, allTags, tableTags.Length);
					Array.Copy(customTags, 0, allTags, tableTags.Length, customTags.Length);
					tableTags = allTags;
				}
			}
			OtfStreamParser parser = new OtfStreamParser(stream, index, tableTags);
			// Must run before InitializeFromOtfFont, which reads otfFont.
			this.otfFont = parser.LoadFont(parentGenerator, isUnicode);

			InitializeFromOtfFont(embed, isUnicode);
		}

		// fully open font
		private void InitializeFromOtfFont(bool embed, bool isUnicode)
		{
			// New fonts start with subsetting on, so only the glyphs recorded through MarkUsedCharacters
			// get embedded.
			subsetEnabled = true;
			enableTextCopy = true;
			encoding = PdfWinAnsiEncoding.FreePlugin;
			fontName = otfFont.Family;

			FontDictionary = otfFont.CreateFontDictionary(embed, isUnicode);
			InitializeMetrics();
		}

		private void InitializeMetrics()
		{
			// Widths are loaded first; metrics come from the simple FontDescriptor, or else from
			// the first descendant's descriptor.
			LoadWidths();
			/// mount widths
			PdfCosDictionary descriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

			if (descriptor == null)
			{
				var descendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendantFonts != null)
				{
					PdfCosDictionary cidFont = descendantFonts[0] as PdfCosDictionary;
					if (cidFont != null)
					{
						descriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
					}
				}
			}

			if (descriptor != null)
			{
				var descriptorFontName = PdfSyntaxHelper.UnescapeName(descriptor.GetKeyValueAsString(PdfNames.FontName, "/").Substring(1));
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
				fontMetrics = new PdfFontMetrics(descriptorFontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, bbox.ToDoubleArray());
			}
		}

		private void LoadWidths()
		{
			/// mount widths
			List<ushort> widths = new List<ushort>();
			PdfCosArray cidWidths = null;
			PdfCosNumber defaultWidth = null;
			// simple font subtype
			PdfCosArray simpleWidths = FontDictionary[PdfNames.Widths] as PdfCosArray;

			// fetch CompositeFont
			if (simpleWidths == null)
			{
				var descendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendantFonts != null)
				{
					PdfCosDictionary cidFont = descendantFonts[0] as PdfCosDictionary;
					if (cidFont != null)
					{
						cidWidths = cidFont[PdfNames.W] as PdfCosArray;
						defaultWidth = cidFont[PdfNames.DW] as PdfCosNumber;
					}
				}
			}

			if (simpleWidths != null)
			{
				int code = FontDictionary.GetKeyValueAsInt(PdfNames.FirstChar, 0);
				for (int i = 0; i < simpleWidths.Length; i++)
				{
					double width = simpleWidths.GetElementAsNumber(i);
					// Each Widths entry becomes a one-code range; FirstChar 32 with widths [250,
					// 333] gives (32,32,250) and (33,33,333).
					widths.Add((ushort)code);
					widths.Add((ushort)code);
					widths.Add((ushort)width);
					code++;
				}
			}
			else if (cidWidths != null)
			{
				PdfCosArray rangeWidths = null;
				int count = cidWidths.Length;
				int index = 0;
				while (index < count)
				{
					// Codes and widths are cut to ushort, so values above 65535 wrap around.
					ushort firstCode = (ushort)cidWidths.GetElementAsNumber(index);

					rangeWidths = cidWidths[index + 1] as PdfCosArray;
					if (rangeWidths != null)
					{
						ushort rangeLength = (ushort)rangeWidths.Length;
						for (ushort j = 0; j < rangeLength; j++)
						{
							ushort width = (ushort)rangeWidths.GetElementAsNumber(j);
							widths.Add((ushort)(firstCode + j));
							widths.Add((ushort)(firstCode + j));
							widths.Add(width);
						}
						// increment loop cycle for compaund
						index += 2;
					}
					else
					{
						ushort lastCode = (ushort)cidWidths.GetElementAsNumber(index + 1);
						var width = (ushort)cidWidths.GetElementAsNumber(index + 2);
						widths.Add(firstCode);
						widths.Add(lastCode);
						widths.Add(width);

						index += 3;
					}
				}
			}
			else if (defaultWidth != null)
			{
				// With only DW given, a single range covers every 16-bit code.
				widths.Add(0);
				widths.Add(65535);
				widths.Add((ushort)defaultWidth.Value);
			}

			widthRanges = widths.ToArray();
		}

		// clone font with forcing font loading if not yet loaded
		internal PdfTrueTypeFont CloneDrive()
		{
			// Returns this instance unchanged when no font program can be loaded.
			PdfTrueTypeFont clone = this;
			if (otfFont == null)
			{
				/// load descriptor
				PdfCosDictionary descriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				if (descriptor != null)
				{
					PdfCosStream fontFile = descriptor[PdfNames.FontFile2] as PdfCosStream;
					if (fontFile != null)
					{
						OtfStreamParser parser = new OtfStreamParser(fontFile.DecodedStream, 0, null);
						otfFont = parser.LoadFont();
					}
					else
					{
						// load stand 14 types here
						Stream fontStream = OtfParser.SaveToolbar(ResourceName, 0);
						if (fontStream != null)
						{
							OtfStreamParser parser = new OtfStreamParser(fontStream);
							otfFont = parser.LoadFont();
							fontStream = null;
						}
					}
				}
			}

			if (otfFont != null)
			{
				clone = new PdfTrueTypeFont(this.FontDictionary, false);
				clone.otfFont = otfFont;
				// The clone is rebuilt as a composite font with embedding on, so it can address
				// glyphs by identifier.
				clone.FontDictionary = otfFont.CreateFontDictionary(true, true);
				clone.Size = this.Size;
				// init widths and glyphs
				clone.InitializeMetrics();
			}
			return clone;
		}

		/// <summary>
		/// Calculates text width without formatting.
		/// </summary>
		/// <param name="text">Text for width calculation.</param>
		/// <returns>Text width.</returns>
		internal override double GetTextWidth(string text)
		{
			if (AppliesKerning)
			{
				double width = 0;
				// get initial glyph
				int previousGlyph, glyph, glyphWidth;
				short kerning;
				if (text != null)
				{
					// A single character takes the GetCharWidth path, so no kerning lookup is made.
					if (text.Length == 1)
					{
						width = GetCharWidth(text[0]);
					}
					else
					{
						previousGlyph = otfFont.GetGlyphIndex(text[0], parentGenerator);
						width = otfFont.GetGlyphWidth(previousGlyph);

						for (int i = 1; i < text.Length; i++)
						{
							glyph = otfFont.GetGlyphIndex(text[i], parentGenerator);
							glyphWidth = otfFont.GetGlyphWidth(glyph);
							width += glyphWidth;
							kerning = otfFont.GetKerning(previousGlyph, glyph);
							// Kerning values are in the same thousandth-of-em units as widths and
							// are added straight to the sum.
							width += kerning;
							previousGlyph = glyph;
						}
					}
				}

				double italicOffset = 0;
				if (Bold && Italic)
				{
					// probable first letter 'italic angle'
					italicOffset = (Size / 10d) * 0.39;
				}
				return (width * Size) / 1000 + italicOffset;
			}
			else
			{
				return base.GetTextWidth(text);
			}
		}

		public override byte[] EncodeString(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException(nameof(text));
			}

			byte[] bytes = null;
			if (IsSimpleFont)
			{
				text = EscapeLiteralString(text);
				bytes = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(text);
			}
			else if (otfFont != null)
			{
				// Two bytes per UTF-16 unit, high byte first; unmapped characters (glyph < 0) stay
				// 0x0000.
				bytes = new byte[text.Length * 2];
				for (int i = 0; i < text.Length; i++)
				{
					int glyph = otfFont.GetGlyphIndex(text[i], parentGenerator);
					if (glyph >= 0)
					{
						bytes[2 * i] = (byte)((glyph >> 8) & 0xFF);
						bytes[2 * i + 1] = (byte)(glyph & 0xFF);
					}
				}
			}
			else
			{
				bytes = encoding.DetachDatabase(text);
			}

			return bytes;
		}

		internal override byte[] EncodeText(string text, bool kerning)
		{
			byte[] bytes = null;

			if (IsSimpleFont)
			{
				text = $"({EscapeLiteralString(text)})";
				bytes = encoding.DetachDatabase(text);
			}
			else
			{
				StringBuilder textBuilder = new StringBuilder("<");

				if (otfFont != null)
				{
					int[] codePoints = ToCodePoints(text);
					// Code points go through ToCodePoints, so surrogate pairs become one code
					// point and one glyph each.
					int[] glyphs = otfFont.GetGlyphIndices(codePoints, parentGenerator);
					if (kerning && glyphs.Length > 1)
					{
						/// position adjustment by glyph advance method
						int previousGlyph = glyphs[0];
						textBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (previousGlyph >> 8) & 0xFF, previousGlyph & 0xFF);

						for (int i = 1; i < glyphs.Length; i++)
						{
							int glyph = glyphs[i];
							short kerningValue = otfFont.GetKerning(previousGlyph, glyph);

							if (kerningValue != 0)
							{
								// Adjustments are negated because a positive TJ value moves the
								// next glyph left; a kern of -50 is written as ">50<".
								textBuilder.AppendFormat(CultureInfo.InvariantCulture, ">{0:0.####}<", -kerningValue);
							}
							textBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (glyph >> 8) & 0xFF, glyph & 0xFF);

							previousGlyph = glyph;
						}
					}
					else
					{
						// no need for advide correction
						for (int i = 0; i < glyphs.Length; i++)
						{
							// Glyphs below zero are left out here, while EncodeJustifiedText writes
							// them as glyph 0.
							if (glyphs[i] >= 0)
							{
								textBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (glyphs[i] >> 8) & 0xFF, glyphs[i] & 0xFF);
							}
						}
					}
				}
				else
				{
					// just recode hex string
					bytes = encoding.DetachDatabase(text);

					for (int i = 0; i < bytes.Length; i++)
					{
						textBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", bytes[i]);
					}
				}

				textBuilder.Append(">");
				bytes = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(textBuilder.ToString());
			}

			return bytes;
		}

		// serializes the fonts string in right encoding
		internal override byte[] EncodeJustifiedText(string text, double width, bool kerning)
		{
			byte[] bytes = null;

			if (IsSimpleFont)
			{
				bytes = base.EncodeJustifiedText(text, width, false);
			}
			else
			{
				// count spaces
				int spaceCount = 0;
				for (int i = 0; i < text.Length; i++)
				{
					if (text[i] == ' ')
						spaceCount++;
				}

				string spaceAdjustment = "";
				if (spaceCount > 0)
				{
					// Spreads the extra width over the spaces in thousandths of text space. Width
					// 100, measured 88, 3 spaces and Size 12 give 1000 * 12 / 3 / 12 ≈ 333.33,
					// written as ">-333.333333<".
					double adjustment = (1000 * (width - GetTextWidth(text))) / spaceCount / Size;
					spaceAdjustment = string.Format(CultureInfo.InvariantCulture, ">{0:0.######}<", -adjustment);
				}

				StringBuilder textBuilder = new StringBuilder("<");
				if (kerning && text.Length > 1)
				{
					int previousGlyph = otfFont.GetGlyphIndex(text[0], parentGenerator);
					textBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (previousGlyph >> 8) & 0xFF, previousGlyph & 0xFF);

					for (int i = 1; i < text.Length; i++)
					{
						int glyph = otfFont.GetGlyphIndex(text[i], parentGenerator);
						short kerningValue = otfFont.GetKerning(previousGlyph, glyph);

						if (kerningValue != 0)
						{
							textBuilder.AppendFormat(CultureInfo.InvariantCulture, ">{0:0.####}<", -kerningValue);
						}

						// The space adjustment goes before the space glyph, after any kerning for
						// that pair.
						if (text[i] == ' ')
						{
							textBuilder.Append(spaceAdjustment);
						}

						textBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (glyph >> 8) & 0xFF, glyph & 0xFF);

						previousGlyph = glyph;
					}
				}
				else
				{
					for (int i = 0; i < text.Length; i++)
					{
						if (text[i] == ' ')
						{
							textBuilder.Append(spaceAdjustment);
						}

						int glyph = otfFont.GetGlyphIndex(text[i], parentGenerator);
						if (glyph == -1)
							glyph = 0;

						textBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (glyph >> 8) & 0xFF, glyph & 0xFF);
					}
				}

				textBuilder.Append(">");
				bytes = PdfWinAnsiEncoding.FreePlugin.DetachDatabase(textBuilder.ToString());
			}

			return bytes;
		}

		/// <summary>
		/// Records glyphs for subsetting and, for composite fonts, adds a W entry for each glyph
		/// not yet covered.
		/// </summary>
		internal void RecordGlyphs(int[] glyphs)
		{
			// use for widths, that means it is called always after hte encode_char
			otfFont.MarkUsed(glyphs);
			if (!IsSimpleFont)
			{
				// update width and glyphs
				PdfCosArray widths = (((FontDictionary[PdfNames.DescendantFonts] as PdfCosArray)[0] as PdfCosDictionary)[PdfNames.W] as PdfCosArray);
				for (int i = 0; i < glyphs.Length; i++)
				{
					bool found = false;
					int glyph = glyphs[i];
					if (glyph >= 0)
					{
						// verify overlap
						for (int j = 0; j < widths.Length; j++)
						{
							double first = widths.GetElementAsNumber(j);
							// A number after the first value means the "first last width" form, so
							// j moves past three entries in total.
							PdfCosNumber last = widths.GetElement(j + 1) as PdfCosNumber;
							if (null != last)
							{
								double lastValue = last.Value;
								// check if value is in the group range
								if (first <= glyph && glyph <= lastValue)
								{
									// existing value
									found = true;
									break;
								}

								j += 2;
							}
							else
							{
								PdfCosArray rangeWidths = widths[j + 1] as PdfCosArray;
								if (rangeWidths != null)
								{
									if (first <= glyph)
										if (glyph < first + rangeWidths.Length)
										{
											found = true;
											break;
										}

									// The array form takes two entries; the loop's own increment
									// moves past the second.
									j++;
								}
							}
						}

						if (!found)
						{
							double width = otfFont.GetGlyphWidth(glyph);

							PdfCosArray widthArray = new PdfCosArray(new double[] { width });
							// New glyphs are added as "glyph [width]" pairs, so later checks see
							// them as covered.
							widths.Add(new PdfCosNumber(glyph));
							widths.Add(widthArray);
						}
					}
				}
			}
		}

		// useful for subseting
		internal override void MarkUsedCharacters(string text)
		{
			if (otfFont != null)
			{
				int[] codePoints = ToCodePoints(text);
				int[] glyphs = otfFont.GetGlyphIndices(codePoints, parentGenerator);

				RecordGlyphs(glyphs);

				// Records the text too, so the subset can map glyphs back to their characters.
				if (enableTextCopy)
					otfFont.MarkUsed(text, parentGenerator);
			}
		}

		internal ushort GetGlyphWidth(int glyph)
		{
			ushort width = 0;
			if (otfFont != null)
			{
				// Widths above 65535 wrap around because of the cast to ushort.
				width = (ushort)otfFont.GetGlyphWidth(glyph);
			}

			return width;
		}

		internal int GetGlyphsWidth(int[] glyphs)
		{
			int width = 0;
			for (int i = 0; i < glyphs.Length; i++)
			{
				width += GetGlyphWidth(glyphs[i]);
			}

			return width;
		}

		/// <summary>
		/// Gets the glyph's implementation-specific embedded font metrics unit width.
		/// </summary>
		/// <param name="glyph">Glyph identifier.</param>
		/// <returns>The implementation-specific embedded font metrics unit.</returns>
		public int GetGlyphEmWidth(int glyph)
		{
			int width = 0;
			if (otfFont != null)
			{
				width = otfFont.GetRawAdvanceWidth(glyph);
			}

			return width;
		}

		/// <summary>
		/// Defines subset of the font characters used by the application. It is important, observe this rule carefully.
		/// If symbol is missing in font then software dependable on output file will generate exceptions when trying to access missing symbol.
		/// </summary>
		/// <param name="chars">Array of characters</param>
		public void UpdateCharsSubset(char[] chars)
		{
			string text = new string(chars);
			MarkUsedCharacters(text);
		}

		/// <summary>
		/// Defines subset of the font glyphs used by the application. It is important, observe this rule carefully.
		/// If glyph for symbol is missing in font then software dependable on output file will generate exceptions when trying to access missing glyph.
		/// </summary>
		/// <param name="glyphs">Array of glyph indexes</param>
		public void UpdateGlyphsSubset(int[] glyphs)
		{
			RecordGlyphs(glyphs);
		}

		// get glyph width in PdfFont.TextSpaceScale units
		internal override double GetCharWidth(char ch)
		{
			double width = 0;

			if (otfFont != null)
			{
				int glyph = otfFont.GetGlyphIndex(ch, parentGenerator);
				width = otfFont.GetGlyphWidth(glyph);
			}
			else
			{
				if (widthRanges != null)
				{
					// simply font
					for (int i = 0; i < widthRanges.Length; i += 3)
					{
						if (ch >= widthRanges[i] && ch <= widthRanges[i + 1])
						{
							width = widthRanges[i + 2];
							break;
						}
					}
				}

				// Codes with no range, or with a stored width of 0, fall back to 1000.
				if (width == 0)
				{
					width = 1000;
				}
			}

			return width;
		}

		internal int[] ToCodePoints(string text)
		{
			// use ucs-4 string as helper for conversion
			byte[] bytes = Encoding.UTF32.GetBytes(text);
			// UTF-32 uses four bytes per code point, so the byte count divided by 4 gives the
			// number of code points, with surrogate pairs joined into one.
			int[] codePoints = new int[bytes.Length / 4];
			Buffer.BlockCopy(bytes, 0, codePoints, 0, bytes.Length);

			return codePoints;
		}
	}
}
