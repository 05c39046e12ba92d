using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a collection of rich media instances.
	/// </summary>
	public class PdfRichMediaInstanceCollection : Collection<PdfRichMediaInstance>
	{
		private PdfRichMediaConfiguration _configuration = null;

		internal PdfRichMediaInstanceCollection(PdfRichMediaConfiguration configuration, PdfRichMediaAssetCollection assets)
		{
			_configuration = configuration;

			// A missing Instances array is created so the configuration always holds one once this
			// collection exists.
			PdfCosArray instances = _configuration.ConfigurationDictionary[PdfNames.Instances] as PdfCosArray;

			if (instances == null)
			{
				instances = new PdfCosArray();

				_configuration.ConfigurationDictionary[PdfNames.Instances] = instances;
			}

			int index = 0;

			// Entries in the array that are not dictionaries are skipped, so collection indices
			// may not match array indices.
			for (int i = 0; i < instances.Length; i++)
			{
				PdfCosDictionary instance = instances[i] as PdfCosDictionary;

				if (instance != null)
				{
						PdfRichMediaInstance pdfInstance = new PdfRichMediaInstance(instance, assets);
						// base.InsertItem is used so the loaded dictionaries are not appended
						// again.
						base.InsertItem(index, pdfInstance);
						index++;
				}
			}
		}

		/// <summary>
		/// Inserts an item into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		protected override void InsertItem(int index, PdfRichMediaInstance item)
		{
			// Duplicate instances are ignored.
			if (IndexOf(item) == -1)
			{
				PdfCosArray instances = _configuration.ConfigurationDictionary[PdfNames.Instances] as PdfCosArray;

				if (instances == null)
				{
					instances = new PdfCosArray();
					_configuration.ConfigurationDictionary[PdfNames.Instances] = instances;
				}

				base.InsertItem(index, item);

				// The dictionary goes to the same index in the array as in the collection.
				instances.Insert(index, item.ConnectRegistry);
			}
		}

		/// <summary>
		/// Replaces the element at the specified index. 
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="item">The item object.</param>
		protected override void SetItem(int index, PdfRichMediaInstance item)
		{
			base.SetItem(index, item);

			PdfCosArray instances = _configuration.ConfigurationDictionary[PdfNames.Instances] as PdfCosArray;

			if (instances == null)
			{
				instances = new PdfCosArray();
				_configuration.ConfigurationDictionary[PdfNames.Instances] = instances;
			}

			instances[index] = item.ConnectRegistry;
		}

		/// <summary>
		/// Removes the item from the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">Index is out of range.</exception>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			(_configuration.ConfigurationDictionary[PdfNames.Instances] as PdfCosArray).RemoveAt(index);
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// This drops the Instances entry entirely. A later insert recreates it.
			_configuration.ConfigurationDictionary[PdfNames.Instances] = null;
			base.ClearItems();
		}
	}
}
