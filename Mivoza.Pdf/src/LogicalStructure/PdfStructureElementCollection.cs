/*
 * Keeps a list of structure elements and a PdfCosArray in step, so each insert, replace, remove or
 * clear made through the Collection base is repeated at the same index in the array that Uncheck
 * and Content return. When SortTextFile holds an object, each element added or replaced afterwards
 * receives it as its own SortTextFile.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfStructureElementCollection : Collection<PdfStructureElement>, IPdfStructureElement
	{
		private PdfCosArray cosArray;
		private PdfCosObject parentCosObject;

		public PdfStructureElementCollection()
		{
			cosArray = new PdfCosArray();
		}

		/// <summary>
		/// The array comes from a loaded document, so base.InsertItem fills only the list and does
		/// not insert each dictionary into the array a second time.
		/// </summary>
		internal PdfStructureElementCollection(PdfCosArray array, PdfFixedDocument document)
		{
			cosArray = array;

			for (var i = 0; i < array.Length; i++)
			{
				var item = new PdfStructureElement(array[i] as PdfCosDictionary, document);
				base.InsertItem(i, item);
			}
		}

		internal PdfCosObject Uncheck
		{
			get
			{
				return cosArray;
			}
		}

		internal PdfCosObject SortTextFile
		{
			get
			{
				return parentCosObject;
			}
			set
			{
				parentCosObject = value;
			}
		}

		public PdfCosObject Content
		{
			get
			{
				return cosArray;
			}
		}

		protected override void InsertItem(int index, PdfStructureElement newItem)
		{
			base.InsertItem(index, newItem);

			if (parentCosObject != null)
			{
				newItem.SortTextFile = parentCosObject;
			}

			cosArray.Insert(index, newItem.CosDictionary);
		}
		protected override void SetItem(int index, PdfStructureElement newItem)
		{
			base.SetItem(index, newItem);

			if (parentCosObject != null)
			{
				newItem.SortTextFile = parentCosObject;
			}

			cosArray[index] = newItem.CosDictionary;
		}
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			cosArray.RemoveAt(index);
		}
		protected override void ClearItems()
		{
			base.ClearItems();

			cosArray.Clear();
		}
	}
}
