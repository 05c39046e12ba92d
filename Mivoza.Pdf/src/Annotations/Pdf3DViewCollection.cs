using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The predefined views of 3D artwork; the collection keeps the /VA array in step.
	/// </summary>
	public class Pdf3DViewCollection : Collection<Pdf3DView>
	{
		private PdfCosArray viewsArray;

		/// <summary>
		/// Only dictionary entries become views; other entries stay in the array. Collection
		/// indices can therefore differ from array positions, which is why SetItem and RemoveItem
		/// look the dictionary up instead of reusing the index.
		/// </summary>
		internal Pdf3DViewCollection(PdfCosArray viewsArray)
		{
			this.viewsArray = viewsArray;
			for (int i = 0; i < viewsArray.Length; i++)
			{
				PdfCosDictionary view = viewsArray[i] as PdfCosDictionary;
				if (view != null)
				{
					// Calls the base method so that loading does not insert each dictionary into
					// the array a second time.
					base.InsertItem(Count, new Pdf3DView(view));
				}
			}
		}

		protected override void InsertItem(int index, Pdf3DView item)
		{
			base.InsertItem(index, item);
			// The clamp keeps the insert inside the array even when the two index ranges differ.
			viewsArray.Insert(Math.Min(index, viewsArray.Length), item.ViewDictionary);
		}

		protected override void SetItem(int index, Pdf3DView item)
		{
			// Looked up before base.SetItem, which replaces this[index].
			int position = viewsArray.IndexOf(this[index].ViewDictionary);
			base.SetItem(index, item);
			if (position != -1)
			{
				viewsArray.RemoveAt(position);
				viewsArray.Insert(position, item.ViewDictionary);
			}
		}

		protected override void RemoveItem(int index)
		{
			int position = viewsArray.IndexOf(this[index].ViewDictionary);
			base.RemoveItem(index);
			if (position != -1)
			{
				viewsArray.RemoveAt(position);
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			viewsArray.Clear();
		}
	}
}
