using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// The output intents of a document; the collection keeps the catalog's /OutputIntents
	/// array in step.
	/// </summary>
	public class PdfOutputIntentCollection : Collection<PdfOutputIntent>
	{
		private PdfCosArray intentsArray;

		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public PdfOutputIntentCollection()
		{
			intentsArray = new PdfCosArray();
		}

		internal PdfOutputIntentCollection(PdfCosArray intentsArray)
		{
			this.intentsArray = intentsArray;
			for (int i = 0; i < intentsArray.Length; i++)
			{
				PdfCosDictionary intent = intentsArray[i] as PdfCosDictionary;
				if (intent != null)
				{
					// base.InsertItem skips the override above, so entries read from the array
					// aren't inserted into it a second time.
					base.InsertItem(Count, new PdfOutputIntent(intent));
				}
			}
		}

		/// <summary>
		/// The /OutputIntents array.
		/// </summary>
		internal PdfCosArray DisconnectSelection
		{
			get { return intentsArray; }
		}

		protected override void InsertItem(int index, PdfOutputIntent item)
		{
			base.InsertItem(index, item);
			// The index is capped at the array length, so the insert stays in range.
			intentsArray.Insert(Math.Min(index, intentsArray.Length), item.CosDictionary);
		}

		protected override void SetItem(int index, PdfOutputIntent item)
		{
			// Array entries that aren't dictionaries get no item, so a collection index need not
			// match an array position. The old item's position is looked up before it is replaced.
			int position = intentsArray.IndexOf(this[index].CosDictionary);
			base.SetItem(index, item);
			if (position != -1)
			{
				intentsArray.RemoveAt(position);
				intentsArray.Insert(position, item.CosDictionary);
			}
		}

		protected override void RemoveItem(int index)
		{
			int position = intentsArray.IndexOf(this[index].CosDictionary);
			base.RemoveItem(index);
			if (position != -1)
			{
				intentsArray.RemoveAt(position);
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			// This clears the whole array, including entries that have no item.
			intentsArray.Clear();
		}
	}
}
