using System;
using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Replaces duplicate graphic states in page resources with a single shared graphic state.
	/// </summary>
	internal sealed class GraphicsStateDeduplicator 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GraphicsStateDeduplicator"/> class.
		/// </summary>
		internal GraphicsStateDeduplicator() : base()
		{ }

		/// <summary>
		/// Converts joined graphic states to fewer graphic states.
		/// </summary>
		internal static void Deduplicate(PdfFileParser document)
		{
			// This works like the colour space pass, but over ExtGState. All pages and forms share
			// one collection, and entries are matched by IsLogicalMatch in a linear scan.
			var graphicStates = new Dictionary<string, PdfCosObject>();
			var pagesRoot      = (document.Catalog[PdfNames.Pages] as PdfCosDictionary);

			document.Pages.Clear();
			document.ClearGroup(pagesRoot);

			int pageIndex = 0;
			while (pageIndex < document.Pages.Count)
			{
				var pageResources = (document.Pages[pageIndex] as PdfCosDictionary)[PdfNames.Resources] as PdfCosDictionary;
				if (pageResources != null)
				{
					ProcessResources(pageResources, graphicStates);
				}

				++pageIndex; }
		}

		/// <summary>
		/// Converts joined graphic states to fewer graphic states.
		/// </summary>
		internal static void Deduplicate(PdfFixedDocument document)
		{
			var graphicStates = new Dictionary<string, PdfCosObject>();
			int pageIndex = 0;
			while (pageIndex < document.Pages.Count)
			{
				var pageResources = document.Pages[pageIndex].CosDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (pageResources != null)
				{
					ProcessResources(pageResources, graphicStates);
				}

				++pageIndex; }
		}

		/// <summary>
		/// Replaces the graphic states of a resource dictionary, and of its form XObjects, with already collected equivalent graphic states.
		/// </summary>
		private static void ProcessResources(PdfCosDictionary resources, Dictionary<string, PdfCosObject> graphicStates)
		{
			var graphicStateResources = resources[PdfNames.ExtGState] as PdfCosDictionary;

			if (graphicStateResources != null)
			{
				foreach (var graphicStateKey in graphicStateResources.Keys)
				{
					var graphicState = graphicStateResources[graphicStateKey];
					bool isReplaced = false;

					using (var enumerator = graphicStates.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							var collected = enumerator.Current;

							if (AreGraphicStatesEquivalent(collected.Value, graphicState))
							{
								// Only the value under this key is replaced with the shared
								// graphics state. The resource name stays the same, so content
								// streams that use it still resolve.
								graphicStateResources[graphicStateKey] = collected.Value;

								isReplaced = true;
								break;
							}
						}
					}

					if (!isReplaced)
					{
						// Unmatched states are stored as Gs0, Gs1, and so on. For example, with 3
						// states collected, the next one goes in as "Gs3".
						graphicStates["Gs" + graphicStates.Count.ToString()] = graphicState;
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
						// Forms are processed recursively with the same collection, so a state
						// inside a form can share a copy with one found on a page.
						if (xObject.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
						{
							var formResources = xObject[PdfNames.Resources] as PdfCosDictionary;

							if (formResources != null)
							{
								ProcessResources(formResources, graphicStates);
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Checks whether two graphic state objects are logically equal.
		/// </summary>
		private static bool AreGraphicStatesEquivalent(PdfCosObject firstGraphicState, PdfCosObject secondGraphicState)
		{
			return firstGraphicState.IsLogicalMatch(secondGraphicState);
		}

	}

}
