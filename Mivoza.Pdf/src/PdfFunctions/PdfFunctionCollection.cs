/*
 * Keeps a list of PdfFunction objects in step with a COS array of function dictionaries. The
 * constructor builds functions from the array's entries without writing anything back. Each
 * insert, set, remove or clear made through the collection is mirrored into the array.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.PdfFunctions
{
	public class PdfFunctionCollection : Collection<PdfFunction>
	{
		private PdfCosArray array;

		internal PdfFunctionCollection(PdfCosArray array)
		{
			this.array = array;

			for (int i = 0; i < array.Length; i++)
			{
				PdfCosDictionary cosItem = array[i] as PdfCosDictionaryContainer;

				// An entry that is not a container dictionary is resolved through GetElement.
				// Entries that still fail are skipped, which can leave later indexes out of step
				// with the array.
				if (cosItem == null)
				{
					PdfCosDictionary cosDictionary = array.GetElement(i) as PdfCosDictionary;

					if (cosDictionary != null)
					{
						cosItem = cosDictionary.ToContainer();
					}
				}

				if (cosItem != null)
				{
					PdfFunction function = PdfFunction.CreateFromCosFunction(cosItem);
					// Calls the base insert directly so that dictionaries already in the array are
					// not added again.
					base.InsertItem(Count, function);
				}
			}
		}

		protected override void InsertItem(int index, PdfFunction newItem)
		{
			base.InsertItem(index, newItem);

			// Inserts only dictionaries not yet in the array, so re-adding one leaves it at its
			// old place in the array.
			if (array.IndexOf(newItem.FunctionDictionary) == -1)
			{
				array.Insert(index, newItem.FunctionDictionary);
			}
		}

		protected override void SetItem(int index, PdfFunction newItem)
		{
			base.SetItem(index, newItem);
			// Writes the same index in the array, which relies on list indexes and array indexes
			// matching.
			array[index] = newItem.FunctionDictionary;
		}

		protected override void RemoveItem(int index)
		{
			PdfFunction removedItem = this[index];
			base.RemoveItem(index);
			// Removes by dictionary rather than by index, so the first matching array entry is the
			// one removed.
			array.Remove(removedItem.FunctionDictionary);
		}
		
		protected override void ClearItems()
		{
			base.ClearItems();
			array.Clear();
		}
	}
}
