using System;
using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Replaces duplicate color spaces in page resources with a single shared color space.
	/// </summary>
	internal sealed class ColorSpaceDeduplicator 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ColorSpaceDeduplicator"/> class.
		/// </summary>
		internal ColorSpaceDeduplicator() : base()
		{ }

		/// <summary>
		/// Converts joined color spaces to fewer color spaces.
		/// </summary>
		internal static void Deduplicate(PdfFileParser document)
		{
			// The collection is shared across all pages and forms. Each new colour space entry is
			// matched against every collected entry with IsLogicalMatch, so the work grows with
			// the number of distinct colour spaces times the number of entries.
			var colorSpaces               = new Dictionary<string, PdfCosObject>();
			var pagesRoot = (document.Catalog[PdfNames.Pages] as PdfCosDictionary);

			document.Pages.Clear();
			document.ClearGroup(pagesRoot);

			int pageIndex = 0;
			while (pageIndex < document.Pages.Count)
			{
				var pageResources = (document.Pages[pageIndex] as PdfCosDictionary)[PdfNames.Resources] as PdfCosDictionary;
				if (pageResources != null)
				{
					ProcessResources(pageResources, colorSpaces);
				}

				++pageIndex; }
		}

		/// <summary>
		/// Converts joined color spaces to fewer color spaces.
		/// </summary>
		internal static void Deduplicate(PdfFixedDocument document)
		{
			var colorSpaces = new Dictionary<string, PdfCosObject>();
			int pageIndex = 0;
			while (pageIndex < document.Pages.Count)
			{
				var pageResources = document.Pages[pageIndex].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (pageResources != null)
				{
					ProcessResources(pageResources, colorSpaces);
				}

				++pageIndex; }
		}

		/// <summary>
		/// Replaces the color spaces of a resource dictionary, and of its form XObjects, with already collected equivalent color spaces.
		/// </summary>
		private static void ProcessResources(PdfCosDictionary resources, Dictionary<string, PdfCosObject> colorSpaces)
		{
			var colorSpaceResources = resources[PdfNames.ColorSpace] as PdfCosDictionary;

			if (colorSpaceResources != null)
			{
				foreach (var colorSpaceKey in colorSpaceResources.Keys)
				{
					var colorSpace = colorSpaceResources[colorSpaceKey];
					bool isReplaced = false;

					using (var enumerator = colorSpaces.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							var collected = enumerator.Current;

							if (AreColorSpacesEquivalent(collected.Value, colorSpace))
							{
								// The value under this resource key is swapped for the collected
								// object. The key name is kept, so content streams that use the
								// name still resolve.
								colorSpaceResources[colorSpaceKey] = collected.Value;

								isReplaced = true;
								break;
							}
						}
					}

					if (!isReplaced)
					{
						// The synthetic keys Cs0, Cs1, and so on are only used to store entries in
						// the dictionary. They are never written into the document.
						colorSpaces["Cs" + colorSpaces.Count.ToString()] = colorSpace;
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
						// Only forms are searched, because image XObjects hold no colour space
						// resource dictionary of their own.
						if (xObject.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
						{
							var formResources = xObject[PdfNames.Resources] as PdfCosDictionary;

							if (formResources != null)
							{
								ProcessResources(formResources, colorSpaces);
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Checks whether two color space objects are logically equal.
		/// </summary>
		private static bool AreColorSpacesEquivalent(PdfCosObject firstColorSpace, PdfCosObject secondColorSpace)
		{
			return firstColorSpace.IsLogicalMatch(secondColorSpace);
		}


	}

}
