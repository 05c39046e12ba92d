using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	// Summary:
	//     Represents collection of structure element attributes.
	public class PdfStructureElementAttributeCollection : Collection<PdfStructureElementAttribute>
	{
		private PdfCosArray cosArray;

		// Summary:
		//     Initializes a new instance of the Mivoza.Pdf.LogicalStructure.PdfStructureElementAttributeCollection
		//     class.
		public PdfStructureElementAttributeCollection()
		{
			cosArray = new PdfCosArray();
		}

		internal PdfStructureElementAttributeCollection(PdfCosArray cosArray)
		{
			this.cosArray = cosArray;
		}

		internal PdfCosObject DisconnectSelection
		{
			get
			{
				// The array that is written to the element's A entry. It must stay index-aligned
				// with the managed list.
				return cosArray;
			}
		}

		// Summary:
		//     Inserts an element into the System.Collections.ObjectModel.Collection`1 at the
		//     specified index.
		//
		// Parameters:
		//   newItem:
		//     The object to insert. The value can be null for reference types.
		//
		//   index:
		//     The zero-based index at which item should be inserted.
		protected override void InsertItem(int index, PdfStructureElementAttribute newItem)
		{
			base.InsertItem(index, newItem);
			// The managed list is updated first and the Cos array second, at the same index. This
			// keeps both sequences in the same order.
			cosArray.Insert(index, newItem.CosDictionary);
		}

		//
		// Summary:
		//     Replaces the element at the specified index.
		//
		// Parameters:
		//   index:
		//     The zero-based index of the element to replace.
		//
		//   newItem:
		//     The new value for the element at the specified index. The value can be null for
		//     reference types.
		protected override void SetItem(int index, PdfStructureElementAttribute newItem)
		{
			base.SetItem(index, newItem);
			// The replacement is also applied to the Cos array at the same index.
			cosArray[index] = newItem.CosDictionary;
		}

		//
		// Summary:
		//     Removes the element at the specified index of the System.Collections.ObjectModel.Collection`1.
		//
		// Parameters:
		//   index:
		//     The zero-based index of the element to remove.
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			// Removing at the same index in both keeps the A array aligned with the list.
			cosArray.RemoveAt(index);
		}

		//
		// Summary:
		//     Removes all elements from the System.Collections.ObjectModel.Collection`1.
		protected override void ClearItems()
		{
			base.ClearItems();
			cosArray.Clear();
		}
	}
}
