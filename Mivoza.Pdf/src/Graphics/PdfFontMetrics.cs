/*
 * Builds fixed font metrics from a PDF font dictionary and answers glyph widths for each code.
 * Load takes one of three paths. Type3 fonts are scaled by their font matrix. Simple fonts read
 * their font descriptor and /Widths, or the built-in StandardFontMetrics tables when there is no
 * descriptor. Composite fonts read the first descendant font's /DW and /W entries. The result is
 * either SimpleFontMetrics, with a flat width array indexed by code, or CidFontMetrics, with
 * widths keyed by CID; both override GetCharWidth, while the base class gives 0 for every code.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using System.Text;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Holds font-wide measures that only the two constructors assign, since the fields are private
	/// and have no setters, so an instance keeps its values once built.
	/// </summary>
	public class PdfFontMetrics
	{
		// ReSharper disable InconsistentNaming
		private string _name;
		private double _ascent;
		private double _descent;
		private double _leading;
		private double _capHeight;
		private double _xHeight;
		private double _stemV;
		private double _stemH;
		private double _averageWidth;
		private double _maxWidth;
		private PdfStandardRectangle _boundingBox;
		// ReSharper restore InconsistentNaming

		internal PdfFontMetrics(string name, double ascent, double descent, double leading, double capHeight, double xHeight,
			double stemV, double stemH, double averageWidth, double maxWidth, double[] boundingBox)
		{
			// boundingBox must hold at least four values; its first four become the rectangle's
			// arguments in order, and the Load paths pass a fresh double[4].
			_name = name;
			_ascent = ascent;
			_descent = descent;
			_leading = leading;
			_capHeight = capHeight;
			_xHeight = xHeight;
			_stemV = stemV;
			_stemH = stemH;
			_averageWidth = averageWidth;
			_maxWidth = maxWidth;
			_boundingBox = new PdfStandardRectangle(boundingBox[0], boundingBox[1], boundingBox[2], boundingBox[3]);
		}

		/// <summary>
		/// Copies every field from another instance, including its bounding box.
		/// </summary>
		internal PdfFontMetrics(PdfFontMetrics fontMetrics)
		{
			_name = fontMetrics._name;
			_ascent = fontMetrics._ascent;
			_descent = fontMetrics._descent;
			_leading = fontMetrics._leading;
			_capHeight = fontMetrics._capHeight;
			_xHeight = fontMetrics._xHeight;
			_stemV = fontMetrics._stemV;
			_stemH = fontMetrics._stemH;
			_averageWidth = fontMetrics._averageWidth;
			_maxWidth = fontMetrics._maxWidth;
			_boundingBox = fontMetrics._boundingBox;
		}

		public string Name
		{
			get { return _name; }
		}

		public double Ascent
		{
			get { return _ascent; }
		}

		public double Descent
		{
			get { return _descent; }
		}

		public double Leading
		{
			get { return _leading; }
		}

		public double CapHeight
		{
			get { return _capHeight; }
		}

		public double XHeight
		{
			get { return _xHeight; }
		}

		public double StemV
		{
			get { return _stemV; }
		}

		public double StemH
		{
			get { return _stemH; }
		}

		public double AverageWidth
		{
			get { return _averageWidth; }
		}

		public double MaxWidth
		{
			get { return _maxWidth; }
		}

		public PdfStandardRectangle BoundingBox
		{
			get { return _boundingBox; }
		}

		/// <summary>
		/// The base lookup gives 0 for every code; SimpleFontMetrics and CidFontMetrics override it
		/// with their own tables.
		/// </summary>
		internal virtual int GetCharWidth(int charCode)
		{
			return 0;
		}

		/// <summary>
		/// Returns null when no path yields metrics. That happens for a simple font with no
		/// descriptor whose /BaseFont matches neither StandardFontMetrics.FontNames nor the four
		/// aliases, or for a composite font whose first descendant is not a dictionary.
		/// </summary>
		internal static PdfFontMetrics Load(PdfCosDictionary dictionary, PdfEncoding encoding)
		{
			PdfFontMetrics result = null;

			string name = dictionary.GetKeyValueAsString("/BaseFont", "");

			if (dictionary.GetKeyValueAsString(PdfNames.Subtype, "") == "/Type3")
			{
				// These defaults stand when the font has no usable four-element FontBBox.
				double width = 750;
				double missingWidth = 0;
				double ascent = 750;

				double fontMatrixScaleX = 1;
				double fontMatrixScaleY = 1;

				// Only the horizontal scale (element 0) and vertical scale (element 3) of a
				// six-element FontMatrix are used; a matrix of any other length leaves both scales
				// at 1.
				PdfCosArray fontMatrixArray = dictionary[PdfNames.FontMatrix] as PdfCosArray;
				if ((fontMatrixArray != null) && (fontMatrixArray.Length == 6))
				{
					fontMatrixScaleX = fontMatrixArray.GetElementAsNumber(0);
					fontMatrixScaleY = fontMatrixArray.GetElementAsNumber(3);
				}

				PdfCosArray fontBBoxArray = dictionary[PdfNames.FontBBox] as PdfCosArray;
				if ((fontBBoxArray != null) && (fontBBoxArray.Length == 4))
				{
					double[] fontBBoxLLURArray = fontBBoxArray.ToDoubleArray();
					// Takes the box height in glyph units and scales it to 1000 units. For
					// FontMatrix [0.001 0 0 0.001 0 0] and FontBBox [0 -200 500 800]: |800 -
					// (-200)| × 0.001 × 1000 = 1000.
					width = Math.Abs(fontBBoxLLURArray[3] - fontBBoxLLURArray[1])*fontMatrixScaleY*1000;
					ascent = width;
				}

				// The remaining measures are 0 and the bounding box is all zero.
				var standardFontMetrics = new SimpleFontMetrics(name, width, missingWidth, 0, ascent, 0,
					0, 0, 0, 0, new double[4]);

				standardFontMetrics.CharWidthTable = new int[256];
				// Without a /Widths array, the built-in width table at index 8 is used unchanged;
				// this is the same index the "/CourierNew" alias maps to below.
				int[] standardFontWidthTable = StandardFontMetrics.Widths[8];

				PdfCosArray widthsArray = dictionary[PdfNames.Widths] as PdfCosArray;
				if (widthsArray != null)
				{
					standardFontWidthTable = new int[widthsArray.Length];
					double[] widthsLLURArray = widthsArray.ToDoubleArray();
					for (int i = 0; i < standardFontWidthTable.Length; i++)
					{
						// Each width is scaled by the horizontal matrix factor and rounded by
						// adding 0.5 and truncating: 500 × 0.001 × 1000 + 0.5 gives 500.
						standardFontWidthTable[i] = (int)(widthsLLURArray[i] * fontMatrixScaleX * 1000 + 0.5);
					}
				}

				// Codes outside FirstChar..LastChar get 500. Inside the range, code i takes entry
				// i - FirstChar, and codes past the end of the table reuse its last entry. With
				// FirstChar 32 and three widths, code 34 takes the third entry, code 40 takes it
				// too, and code 31 gets 500.
				int firstChar = dictionary.GetKeyValueAsInt("/FirstChar", 0);
				int lastChar = dictionary.GetKeyValueAsInt("/LastChar", 255);

				for (int i = 0; i < standardFontMetrics.CharWidthTable.Length; i++)
				{
					if ((i < firstChar) || (i > lastChar))
					{
						standardFontMetrics.CharWidthTable[i] = 500;
					}
					else
					{
						// An empty width table leaves in-range codes at their initial 0 instead of
						// indexing past the end.
						if (standardFontWidthTable.Length == 0)
						{
							continue;
						}
						standardFontMetrics.CharWidthTable[i] = (i - firstChar) < standardFontWidthTable.Length ? standardFontWidthTable[i - firstChar] : standardFontWidthTable[standardFontWidthTable.Length - 1];
					}
				}

				result = standardFontMetrics;
			}
			else
			{
				PdfCosDictionary fontDescriptor = null;

				// A /DescendantFonts array marks a composite font and sends it down the CID path;
				// anything else is handled as a simple font.
				PdfCosArray descendantFonts = dictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendantFonts == null)
				{
					fontDescriptor = dictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
					if (fontDescriptor == null)
					{
						// With no descriptor, the font must be a built-in one. Its name is first
						// matched against StandardFontMetrics.FontNames, then against four alias
						// names that map to fixed table indices.
						int fontIndex = Array.IndexOf(StandardFontMetrics.FontNames, name);
						if (fontIndex == -1)
						{
							switch (name)
							{
								case "/Arial":
									fontIndex = 0;
									break;
								case "/TimesNewRoman":
									fontIndex = 4;
									break;
								case "/CourierNew":
									fontIndex = 8;
									break;
								case "/CourierNew,Bold":
									fontIndex = 9;
									break;
							}
						}

						if (fontIndex != -1)
						{
							// The width table is cloned so the overrides below change only this
							// font's copy and not the shared StandardFontMetrics table; leading,
							// stems and maximum width are 0.
							var builtInMetrics = new SimpleFontMetrics(name, StandardFontMetrics.Ascent[fontIndex], StandardFontMetrics.Descent[fontIndex], 0,
								StandardFontMetrics.CapHeight[fontIndex], StandardFontMetrics.XHeight[fontIndex],	0,	0, 
								StandardFontMetrics.AverageWidth[fontIndex], 0,
								StandardFontMetrics.BoundingBox[fontIndex])
							{
								CharWidthTable = (int[])StandardFontMetrics.Widths[fontIndex].Clone()
							};

							// For table indices 0 to 7, all 256 codes are measured again. For each
							// code, the first char returned by the encoding's AllocateCommand is
							// looked up in the per-character width map, and a hit replaces the
							// table entry. Codes with no chars or no map entry keep the cloned
							// width.
							if (fontIndex >= 0 && fontIndex < 8)
							{
								Dictionary<char, int> hueristic = StandardFontMetrics.GetCharacterWidths(fontIndex);

								for (int i = 0; i < 256; i++)
								{
									char[] chars = encoding.AllocateCommand(i);
									if (chars != null && chars.Length > 0)
									{
										if (hueristic.ContainsKey(chars[0]))
										{
											builtInMetrics.CharWidthTable[i] = (hueristic[chars[0]]);
										}
									}
								}
							}

							result = builtInMetrics;
						}
					}
					else
					{
						// Missing descriptor values default to 750 ascent, -250 descent and 750
						// cap height; the other measures are 0 and the bounding box is all zero.
						double ascent = fontDescriptor.GetKeyValueAsNumber("/Ascent", 750);
						double descent = fontDescriptor.GetKeyValueAsNumber("/Descent", -250);
						double capHeight = fontDescriptor.GetKeyValueAsNumber("/CapHeight", 750);
						var standardFontMetrics = new SimpleFontMetrics(name, ascent, descent, 0, capHeight, 0, 0,
							0, 0, 0, new double[4]);

						standardFontMetrics.CharWidthTable = new int[256];

						// Built-in table 0 is the fallback when /Widths is absent. /Widths values
						// are converted straight to ints, without the matrix scaling applied to
						// Type3 fonts.
						int[] standardFontWidthTable = StandardFontMetrics.Widths[0];

						PdfCosArray widthsArray = dictionary[PdfNames.Widths] as PdfCosArray;
						if (widthsArray != null)
						{
							standardFontWidthTable = widthsArray.ToIntArray();
						}

						// Fills the table the same way as the Type3 branch: out-of-range codes get
						// 500, and a short table repeats its last entry.
						int firstChar = dictionary.GetKeyValueAsInt("/FirstChar", 0);
						int lastChar = dictionary.GetKeyValueAsInt("/LastChar", 255);

						for (int i = 0; i < standardFontMetrics.CharWidthTable.Length; i++)
						{
							if ((i < firstChar) || (i > lastChar))
							{
								standardFontMetrics.CharWidthTable[i] = 500;
							}
							else
							{
								if (standardFontWidthTable.Length == 0)
								{
									continue;
								}
								standardFontMetrics.CharWidthTable[i] = (i - firstChar) < standardFontWidthTable.Length ? 
									standardFontWidthTable[i - firstChar] : standardFontWidthTable[standardFontWidthTable.Length - 1];
							}
						}

						result = standardFontMetrics;
					}
				}
				else
				{
					// Only the first descendant font is read.
					var cidDictionary = descendantFonts[0] as PdfCosDictionary;

						if (cidDictionary != null)
						{
							fontDescriptor = cidDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

							// Uses the same defaults as the simple-font descriptor path.
							double ascent = fontDescriptor.GetKeyValueAsNumber("/Ascent", 750);
							double descent = fontDescriptor.GetKeyValueAsNumber("/Descent", -250);
							double capHeight = fontDescriptor.GetKeyValueAsNumber("/CapHeight", 750);

							// /DW defaults to 1000 and is the width for any CID not listed in /W;
							// setting Encoding here also decides whether CidFontMetrics halves
							// that default for some codes.
							var cidFontMetrics = new CidFontMetrics(name, ascent, descent, 0, capHeight, 0, 
								0, 0, 0, 0, new double[4])
							{
								DefaultWidth = cidDictionary.GetKeyValueAsNumber("/DW", 1000),
								Encoding = encoding
							};

							PdfCosArray widthsArray = cidDictionary[PdfNames.W] as PdfCosArray;

							if (widthsArray != null)
							{
								// Reads /W in order, in two forms. In the form "c [w1 w2 ...]",
								// the widths go to consecutive CIDs starting at c, so [1 [500
								// 600]] sets CID 1 to 500 and CID 2 to 600. In the form "c1 c2 w",
								// every CID from c1 to c2 gets width w, so [10 20 300] sets CIDs
								// 10 to 20 to 300. An element matching neither form is skipped on
								// its own.
								for (int i = 0; i < widthsArray.Length; i++)
								{
									//Cid Value
									var cidValue = widthsArray[i] as PdfCosNumber;
									if (cidValue != null)
									{
										int cidBaseValue = (int)cidValue.Value;
										if (i + 1 < widthsArray.Length)
										{
											var nextValue = widthsArray[i + 1] as PdfCosArray;
											if (nextValue != null)
											{
												double[] nextItems = nextValue.ToDoubleArray();
												for (int j = 0; j < nextItems.Length; j++)
												{
													cidFontMetrics.CharWidthTable[cidBaseValue + j] = (nextItems[j]);
												}
												// Steps past the width array it just consumed, so
												// the loop resumes at the next CID.
												i++;
												continue;
											}

											var nextValue2 = widthsArray[i + 1] as PdfCosNumber;
											if (nextValue2 != null)
											{
												if (i + 2 < widthsArray.Length)
												{
													var nextValue3 = widthsArray[i + 2] as PdfCosNumber;
													if (nextValue3 != null)
													{
														int cidBaseValue2 = (int)nextValue2.Value;
														var width = nextValue3.Value;

														// The range is clamped to 0..65535 before filling;
														// if the start is above the end, nothing is filled.
														int rangeStart = Math.Max(cidBaseValue, 0);
														int rangeEnd = Math.Min(cidBaseValue2, ushort.MaxValue);

														for (int j = rangeStart; j <= rangeEnd; j++)
														{
															cidFontMetrics.CharWidthTable[j] = (width);
														}
														i = i + 2;
														continue;
													}
												}
											}
										}
									}
								}
							}

							result = cidFontMetrics;
						}
					}
			}

			return result;
		}
	}
}
