/*
 * Keeps asset wrappers in step with a /Names array laid out as flat pairs of name string and file
 * specification dictionary, so item i lives at positions 2i and 2i+1. For example, item 1 of three
 * sits at positions 2 and 3 in an array of length 6.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfRichMediaAssetCollection : Collection<PdfRichMediaAsset>
	{
		private PdfCosDictionary cosDictionary;

		internal PdfCosDictionary DisconnectSelection => cosDictionary;

		internal PdfRichMediaAssetCollection()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Names] = new PdfCosArray();
		}

		internal PdfRichMediaAssetCollection(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
			PdfCosArray pdfCosArray = cosDictionary[PdfNames.Names] as PdfCosArray;
			if (pdfCosArray == null)
			{
				pdfCosArray = new PdfCosArray();
				cosDictionary[PdfNames.Names] = pdfCosArray;
			}
			int num = 0;
			// Length/2 drops a trailing unpaired element; pairs whose key is not a string or whose
			// value is not a dictionary are skipped, and num counts only the kept ones.
			for (int i = 0; i < pdfCosArray.Length / 2; i++)
			{
				if (pdfCosArray[2 * i] is PdfCosString pdfCosString)
				{
					PdfCosDictionary pdfCosDictionary = pdfCosArray[2 * i + 1] as PdfCosDictionary;
					if (pdfCosDictionary != null)
					{
						PdfRichMediaAsset newItem = new PdfRichMediaAsset(pdfCosString.Value, pdfCosDictionary);
						base.InsertItem(num++, newItem);
					}
				}
			}
		}

		protected override void InsertItem(int index, PdfRichMediaAsset newItem)
		{
			PdfCosArray pdfCosArray = cosDictionary[PdfNames.Names] as PdfCosArray;
			// An asset whose file specification dictionary is already in the array is ignored, and
			// the list is left unchanged too.
			if (pdfCosArray.IndexOf(newItem.FileSpecification.Dictionary) == -1)
			{
				pdfCosArray.Insert(2 * index, new PdfCosString(newItem.AssetName));
				pdfCosArray.Insert(2 * index + 1, newItem.FileSpecification.Dictionary);
				base.InsertItem(index, newItem);
			}
		}

		protected override void SetItem(int index, PdfRichMediaAsset newItem)
		{
			PdfCosArray pdfCosArray = cosDictionary[PdfNames.Names] as PdfCosArray;
			if (pdfCosArray.IndexOf(newItem.FileSpecification.Dictionary) == -1)
			{
				pdfCosArray[2 * index] = new PdfCosString(newItem.AssetName);
				pdfCosArray[2 * index + 1] = newItem.FileSpecification.Dictionary;
				base.SetItem(index, newItem);
			}
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			PdfCosArray pdfCosArray = cosDictionary[PdfNames.Names] as PdfCosArray;
			// The value at 2i+1 is removed before the name at 2i, so the first removal does not
			// shift the second's position.
			pdfCosArray.RemoveAt(2 * index + 1);
			pdfCosArray.RemoveAt(2 * index);
		}

		protected override void ClearItems()
		{
			(cosDictionary[PdfNames.Names] as PdfCosArray).Clear();
			base.ClearItems();
		}
	}
}
