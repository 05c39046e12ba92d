using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a collection of rich media configurations.
	/// </summary>
	public class PdfRichMediaConfigurationCollection : Collection<PdfRichMediaConfiguration>
	{
		private PdfRichMediaContent _richMediaContent = null;

		internal PdfRichMediaConfigurationCollection(PdfRichMediaContent richMediaContent, PdfRichMediaAssetCollection assets)
		{
			_richMediaContent = richMediaContent;

			// A missing Configurations array is created here so the overrides below can assume it
			// exists.
			PdfCosArray configurations = _richMediaContent.ContentDictionary[PdfNames.Configurations] as PdfCosArray;

			if (configurations == null)
			{
				configurations = new PdfCosArray();
				_richMediaContent.ContentDictionary[PdfNames.Configurations] = configurations;
			}

			int index = 0;

			// Entries that are not dictionaries are skipped, so collection positions can differ
			// from array positions when such entries exist.
			for (int i = 0; i < configurations.Length; i++)
			{
				PdfCosDictionary configuration = configurations[i] as PdfCosDictionary;

				if (configuration != null)
				{
					PdfRichMediaConfiguration pdfConfiguration = new PdfRichMediaConfiguration(configuration, assets);
					// base.InsertItem is called so loading does not append the dictionaries a
					// second time into the array they came from.
					base.InsertItem(index, pdfConfiguration);
					index++;
				}
			}
		}

		/// <summary>
		/// Inserts an item into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		protected override void InsertItem(int index, PdfRichMediaConfiguration item)
		{
			// Adding an item that is already present is silently ignored, so each configuration
			// appears at most once.
			if (IndexOf(item) == -1)
			{
				PdfCosArray configurations = _richMediaContent.ContentDictionary[PdfNames.Configurations] as PdfCosArray;

				if (configurations == null)
				{
					configurations = new PdfCosArray();
					_richMediaContent.ContentDictionary[PdfNames.Configurations] = configurations;
				}

				base.InsertItem(index, item);

				// The dictionary goes to the same index in the array, so the array keeps the
				// collection's order.
				configurations.Insert(index, item.ConfigurationDictionary);
			}
		}

		/// <summary>
		/// Replaces the element at the specified index. 
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="item">The item object.</param>
		protected override void SetItem(int index, PdfRichMediaConfiguration item)
		{
			base.SetItem(index, item);

			PdfCosArray configurations = _richMediaContent.ContentDictionary[PdfNames.Configurations] as PdfCosArray;

			if (configurations == null)
			{
				configurations = new PdfCosArray();
				_richMediaContent.ContentDictionary[PdfNames.Configurations] = configurations;
			}

			configurations[index] = item.ConfigurationDictionary;
		}

		/// <summary>
		/// Removes the item from the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">Index is out of range.</exception>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			(_richMediaContent.ContentDictionary[PdfNames.Configurations] as PdfCosArray).RemoveAt(index);
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// Clearing removes the whole Configurations entry rather than leaving an empty array.
			// The next insert creates a new array.
			_richMediaContent.ContentDictionary[PdfNames.Configurations] = null;
			base.ClearItems();
		}
	}
}
