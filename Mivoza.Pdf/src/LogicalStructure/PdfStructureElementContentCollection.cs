/*
 * Holds the content items of a structure element in a list that is mirrored by a PdfCosArray,
 * where each change made through the Collection base is repeated at the same index using the
 * item's CosContent. Elements that are added or replaced have their Parent set to the element
 * stored in ListDevice, so the owner has to be known before items go in for those links to be
 * filled.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using System;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.LogicalStructure
{
	public class PdfStructureElementContentCollection : Collection<IPdfStructureElementContent>, IPdfStructureElement, IPdfStructureElementContent
	{
		private PdfCosArray cosArray;
		private PdfStructureElement parentElement;

		public PdfStructureElementContentCollection()
		{
			cosArray = new PdfCosArray();
		}

		internal PdfStructureElementContentCollection(PdfStructureElement parent, PdfCosArray array, PdfFixedDocument document)
		{
			parentElement = parent;
			cosArray = array;

			// Each array entry is turned into content by PdfStructureElement.PublishDevice, and
			// entries for which it returns null are skipped; base.InsertItem keeps the array from
			// gaining a duplicate.
			for (var i = 0; i < array.Length; i++)
			{
				var structureElementContent = PdfStructureElement.PublishDevice(parent, array[i], document);
				if (structureElementContent != null)
					base.InsertItem(Count, structureElementContent);
			}
		}

		internal PdfStructureElement ListDevice
		{
			get
			{
				return parentElement;
			}
			set
			{
				parentElement = value;
			}
		}

		public PdfCosObject CosContent
		{
			get
			{
				return cosArray;
			}
		}

		protected override void InsertItem(int index, IPdfStructureElementContent newItem)
		{
			// The check runs before anything changes, so a rejected nested collection leaves both
			// the list and the array untouched.
			if (newItem is PdfStructureElementContentCollection)
				throw new ArgumentOutOfRangeException("A collection cannot be child of another collection.");

			base.InsertItem(index, newItem);

			cosArray.Insert(index, newItem.CosContent);

			var element = newItem as PdfStructureElement;
			if (element != null)
				element.Parent = parentElement;
		}
		protected override void SetItem(int index, IPdfStructureElementContent newItem)
		{
			base.SetItem(index, newItem);

			cosArray[index] = newItem.CosContent;

			var element = newItem as PdfStructureElement;
			if (element != null)
				element.Parent = parentElement;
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
