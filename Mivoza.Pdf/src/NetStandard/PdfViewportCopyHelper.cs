/*
 * Makes a shallow copy of a page dictionary so that the copy gets its own Annots and Contents
 * arrays and the source page's arrays stay unchanged. Copy clones the dictionary first, then
 * rebuilds both arrays on that clone; run in the other order, the source page's entries would be
 * replaced.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	internal class PdfViewportCopyHelper
	{
		/// <summary>
		/// Initializes a new instance of the PdfViewportCopyHelper class.
		/// </summary>
		public PdfViewportCopyHelper()
		{

		}

		internal static PdfCosDictionary Copy(PdfCosDictionary viewportPage)
		{
			viewportPage = CopyDictionary(viewportPage);

			CopyAnnotsArray(viewportPage);

			CopyContentsArray(viewportPage);

			return viewportPage;
		}

		internal static PdfCosDictionary CopyDictionary(PdfCosDictionary cosDictionary)
		{
			// The container subtype is kept, so the copy is the same kind of dictionary as its
			// source.
			PdfCosDictionary retValue = cosDictionary is PdfCosDictionaryContainer ? new PdfCosDictionaryContainer() : new PdfCosDictionary();

			foreach (System.Collections.Generic.KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in cosDictionary.Items)
			{
				retValue[keyValuePair.Key] = keyValuePair.Value;
			}

			return retValue;
		}

		internal static void CopyAnnotsArray(PdfCosDictionary cosDictionary)
		{
			PdfCosArray annots = cosDictionary[PdfNames.Annots] as PdfCosArray;

			if (annots != null)
			{
				PdfCosArray annots2 = new PdfCosArray();

				for (int i = 0; i < annots.Length; i++)
				{
					PdfCosDictionary cosAnnot = annots[i] as PdfCosDictionary;

					if (cosAnnot != null)
					{
						cosAnnot = CopyDictionary(cosAnnot);
						annots2.Add(cosAnnot);
					}
					else
					{
						// Elements that are neither dictionaries nor indirect references are
						// dropped, so [dict, ref, 5] becomes [copy of dict, ref]; a referenced
						// annotation is shared, not copied.
						PdfCosIndirectReference cosRef = annots[i] as PdfCosIndirectReference;

						if (cosRef != null)
						{
							annots2.Add(cosRef);
						}
					}
				}

				cosDictionary[PdfNames.Annots] = annots2;
			}
		}

		internal static void CopyContentsArray(PdfCosDictionary cosDictionary)
		{
			// Only an array is rebuilt; a Contents entry of any other kind stays on the copy as it
			// is.
			PdfCosArray annots = cosDictionary[PdfNames.Contents] as PdfCosArray;

			if (annots != null)
			{
				PdfCosArray annots2 = new PdfCosArray();

				for (int i = 0; i < annots.Length; i++)
				{
					annots2.Add(annots[i]);
				}

				cosDictionary[PdfNames.Contents] = annots2;
			}
		}
	}
}
