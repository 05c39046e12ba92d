/*
 * Keeps a list of action wrappers and the COS array behind a /Next entry in step: each override
 * edits the list and then mirrors the change into the array. Array entries that are not
 * dictionaries get no list item, so list indexes and array positions can differ; for example [A,
 * 5, B] gives list items A and B at 0 and 1, with B at array position 2, which is why replacement
 * and removal look up the dictionary.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public class PdfActionCollection : Collection<PdfAction>
	{
		private PdfCosArray cosArray;

		internal PdfCosArray DisconnectSelection => cosArray;

		public PdfActionCollection()
		{
			cosArray = new PdfCosArray();
		}

		internal PdfActionCollection(PdfCosArray cosArray)
		{
			this.cosArray = cosArray;
			for (int i = 0; i < cosArray.Length; i++)
			{
				if (cosArray[i] is PdfCosDictionary cosDictionary)
				{
					PdfAction newItem = PdfAction.CreateAction(cosDictionary);
					// Calls the base insert so the override does not touch the array while
					// loading; the item is null when CreateAction does not recognise /S.
					base.InsertItem(base.Count, newItem);
				}
			}
		}

		protected override void InsertItem(int index, PdfAction newAction)
		{
			base.InsertItem(index, newAction);
			// A dictionary already present in the array is not inserted a second time.
			if (cosArray.IndexOf(newAction.CosAction) == -1)
			{
				cosArray.Insert(index, newAction.CosAction);
			}
		}

		/// <summary>
		/// Replaces the item in the list and its dictionary in the COS array.
		/// </summary>
		protected override void SetItem(int index, PdfAction action)
		{
			PdfAction oldAction = base[index];
			base.SetItem(index, action);
			int pos = oldAction != null ? cosArray.IndexOf(oldAction.CosAction) : index;
			if (pos >= 0 && pos < cosArray.Length && cosArray[pos] is PdfCosDictionary oldDictionary)
			{
				cosArray.Remove(oldDictionary);
				cosArray.Insert(pos, action.CosAction);
			}
		}

		protected override void RemoveItem(int index)
		{
			PdfAction action = base[index];
			base.RemoveItem(index);
			if (action != null)
			{
				cosArray.Remove(action.CosAction);
			}
			else if (index < cosArray.Length && cosArray[index] is PdfCosDictionary unmappedDictionary)
			{
				cosArray.Remove(unmappedDictionary);
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			cosArray.Clear();
		}
	}
}
