/*
 * Merges font dictionaries that describe the same font across a document's page resources and the
 * form XObjects nested in them. Either Deduplicate overload walks the pages and hands each page's
 * Resources to ProcessResources, which keeps the first font seen for each BaseFont name in a
 * shared dictionary. Each later font with that BaseFont is checked by AreFontsEquivalent, and on a
 * match its resource entry is redirected to the kept dictionary. The kept fonts live only for one
 * Deduplicate call.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Replaces duplicate font dictionaries in page resources with a single shared font dictionary.
	/// </summary>
	internal sealed class FontDeduplicator 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FontDeduplicator"/> class.
		/// </summary>
		internal FontDeduplicator() : base()
		{ }

		/// <summary>
		/// Converts joined font dictionaries to fewer dictionaries as font instances.
		/// </summary>
		internal static void Deduplicate(PdfFileParser document)
		{
			// Keyed by BaseFont and shared across all pages and forms, so a font on a later page
			// can be pointed at the matching font first met on an earlier page.
			var fonts       = new Dictionary<string, PdfCosDictionary>();
			var pagesRoot   = (document.Catalog[PdfNames.Pages] as PdfCosDictionary);

			// The loop reads document.Pages only after Clear and ClearGroup have run, so it visits
			// whatever the page list holds after those two calls.
			document.Pages.Clear();
			document.ClearGroup(pagesRoot);

			int i = 0;
			while (i < document.Pages.Count)
			{
				var pageResources = (document.Pages[i] as PdfCosDictionary)[PdfNames.Resources] as PdfCosDictionary;
				if (pageResources != null)
				{
					ProcessResources(pageResources, fonts);
				}

				++i; }
		}

		/// <summary>
		/// Converts joined font dictionaries to fewer dictionaries as font instances.
		/// </summary>
		internal static void Deduplicate(PdfFixedDocument document)
		{
			// This overload makes no Clear or ClearGroup calls and walks document.Pages as it
			// already stands.
			var fonts = new Dictionary<string, PdfCosDictionary>();
			int i = 0;
			while (i < document.Pages.Count)
			{
				var pageResources = document.Pages[i].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (pageResources != null)
				{
					ProcessResources(pageResources, fonts);
				}

				++i; }
		}

		/// <summary>
		/// Replaces the fonts of a resource dictionary, and of its form XObjects, with already collected equivalent fonts.
		/// </summary>
		private static void ProcessResources(PdfCosDictionary resources, Dictionary<string, PdfCosDictionary> fonts)
		{
			var fontResources = resources[PdfNames.Font] as PdfCosDictionary;

			if (fontResources != null)
			{
				foreach (var fontKey in fontResources.Keys)
				{
					var font = fontResources[fontKey] as PdfCosDictionaryContainer;

					if (font != null)
					{
						// A font without BaseFont reads as "" and is neither stored nor replaced.
						var baseFont = font.GetKeyValueAsString(PdfNames.BaseFont, "");

						// only fonts with non empty base font are tested.
						if (baseFont != "")
						{
							// check if base font exists in collection
							if (fonts.ContainsKey(baseFont))
							{
								// check if we can move font 
								if (AreFontsEquivalent(fonts[baseFont], font))
								{
									// The entry now refers to the kept dictionary object itself,
									// so both resource names share one font.
									fontResources[fontKey] = fonts[baseFont]; // move font
								}
							}
							else
							{
								// Only the first font per BaseFont is stored; a later font with
								// the same name that fails the equivalence test stays as it is and
								// never becomes the reference.
								fonts[baseFont] = (PdfCosDictionary)font;
							}
						}
					}
				}
			}

			var xObjects = resources[PdfNames.XObject] as PdfCosDictionary;

			if (xObjects != null)
			{
				foreach (var xObjectKey in xObjects.Keys)
				{
					var xObject = xObjects[xObjectKey] as PdfCosDictionaryContainer;

					if (xObject != null)
					{
						if (xObject.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
						{
							var formResources = xObject[PdfNames.Resources] as PdfCosDictionary;

							if (formResources != null)
							{
								// The same fonts dictionary is passed down, so forms nested inside
								// forms are compared against fonts from the pages too.
								ProcessResources(formResources, fonts);
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Checks whether two font dictionaries describe the same font.
		/// </summary>
		private static bool AreFontsEquivalent(PdfCosDictionary firstFont, PdfCosDictionary secondFont)
		{
			var firstSubtype = firstFont.GetKeyValueAsString(PdfNames.Subtype, "");
			var secondSubtype = secondFont.GetKeyValueAsString(PdfNames.Subtype, "");

			// Equal but empty values are rejected as well, so two fonts that both lack Subtype
			// never match.
			if (firstSubtype != secondSubtype || (firstSubtype == secondSubtype && firstSubtype == ""))
			{
				return false;
			}

			var firstEncoding = firstFont.GetKeyValueAsString(PdfNames.Encoding, "");
			var secondEncoding = secondFont.GetKeyValueAsString(PdfNames.Encoding, "");

			// Fonts whose Encoding reads as "", for example because it is missing, never match,
			// even when every other check would pass.
			if (firstEncoding != secondEncoding || (firstEncoding == secondEncoding && firstEncoding == ""))
			{
				return false;
			}

			var firstDescendants = firstFont[PdfNames.DescendantFonts] as PdfCosArray;
			var secondDescendants = secondFont[PdfNames.DescendantFonts] as PdfCosArray;

			if ((firstDescendants == null && secondDescendants != null) || (firstDescendants != null && secondDescendants == null))
			{
				return false;
			}

			if (firstDescendants != null && secondDescendants != null)
			{
				// For fonts with DescendantFonts, the descriptor and Widths checks below read from
				// the first descendant of each font instead of the top-level dictionary.
				firstFont = firstDescendants[0] as PdfCosDictionary;
				secondFont = secondDescendants[0] as PdfCosDictionary;
			}

			var firstDescriptor = firstFont[PdfNames.FontDescriptor] as PdfCosDictionary;
			var secondDescriptor = secondFont[PdfNames.FontDescriptor] as PdfCosDictionary;

			if ((firstDescriptor == null && secondDescriptor != null) || (firstDescriptor != null && secondDescriptor == null))
			{
				return false;
			}

			if (firstDescriptor != null && secondDescriptor != null)
			{
				PdfCosDictionary firstFontFile;
				PdfCosDictionary secondFontFile;

				// here we check font programs
				firstFontFile = firstDescriptor[PdfNames.FontFile] as PdfCosDictionary;
				secondFontFile = secondDescriptor[PdfNames.FontFile] as PdfCosDictionary;

				if ((firstFontFile == null && secondFontFile != null) || (firstFontFile != null && secondFontFile == null))
				{
					return false;
				}

				if (firstFontFile != null && secondFontFile != null)
				{
					// Only the declared Length of the font programs is compared, not their bytes;
					// with the default of -1, two programs that both lack Length count as equal
					// here.
					var firstLength = firstFontFile.GetKeyValueAsInt(PdfNames.Length, -1);
					var secondLength = secondFontFile.GetKeyValueAsInt(PdfNames.Length, -1);

					if (firstLength != secondLength)
					{
						return false;
					}
				}

				// FontFile2 gets the same presence and Length check as FontFile.
				firstFontFile = firstDescriptor[PdfNames.FontFile2] as PdfCosDictionary;
				secondFontFile = secondDescriptor[PdfNames.FontFile2] as PdfCosDictionary;

				if ((firstFontFile == null && secondFontFile != null) || (firstFontFile != null && secondFontFile == null))
				{
					return false;
				}

				if (firstFontFile != null && secondFontFile != null)
				{
					var firstLength = firstFontFile.GetKeyValueAsInt(PdfNames.Length, -1);
					var secondLength = secondFontFile.GetKeyValueAsInt(PdfNames.Length, -1);

					if (firstLength != secondLength)
					{
						return false;
					}
				}

				// The same check is run a third time for FontFile3.
				firstFontFile = firstDescriptor[PdfNames.FontFile3] as PdfCosDictionary;
				secondFontFile = secondDescriptor[PdfNames.FontFile3] as PdfCosDictionary;

				if ((firstFontFile == null && secondFontFile != null) || (firstFontFile != null && secondFontFile == null))
				{
					return false;
				}

				if (firstFontFile != null && secondFontFile != null)
				{
					var firstLength = firstFontFile.GetKeyValueAsInt(PdfNames.Length, -1);
					var secondLength = secondFontFile.GetKeyValueAsInt(PdfNames.Length, -1);

					if (firstLength != secondLength)
					{
						return false;
					}
				}

			}

			var firstWidths = firstFont[PdfNames.Widths] as PdfCosArray;
			var secondWidths = secondFont[PdfNames.Widths] as PdfCosArray;

			if ((firstWidths == null && secondWidths != null) || (firstWidths != null && secondWidths == null))
			{
				return false;
			}

			if (firstWidths != null && secondWidths != null)
			{
				if (firstWidths.Length != secondWidths.Length)
				{
					return false;
				}

				int widthCount = firstWidths.Length;

				// The arrays already have equal length, so every index is valid in both; one
				// differing width rejects the pair.
				for (int i = 0; i < widthCount; i++)
				{
					if (firstWidths.GetElementAsNumber(i) != secondWidths.GetElementAsNumber(i))
					{
						return false;
					}
				}
			}

			// Reached only when every present part matches, or is absent from both fonts.
			return true;
		}

	}

}
