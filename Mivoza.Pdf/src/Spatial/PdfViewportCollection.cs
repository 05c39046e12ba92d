using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Represents viewport collection.
	/// </summary>
	public class PdfViewportCollection : Collection<PdfViewport>
	{
		private PdfCosArray variableToken;

		/// <summary>
		/// Initializes a new instance of the PdfViewportCollection class.
		/// </summary>
		public PdfViewportCollection()
		{
			variableToken = new PdfCosArray();
		}


		internal PdfViewportCollection(PdfCosArray viewports)
		{
			variableToken = viewports;

			// Count is used as the index because non-dictionary entries are skipped, so i can pass
			// Count and base.InsertItem would throw.
			for (int i = 0; i < viewports.Length; i++)
			{
				PdfCosDictionary viewport = viewports[i] as PdfCosDictionary;

				if (viewport != null)
				{
					PdfViewport pdfViewport = new PdfViewport(viewport);

					// The base method is called so the array, which already holds these entries,
					// is not changed while loading.
					base.InsertItem(Count, pdfViewport);
				}
			}
		}

		internal PdfCosArray DisconnectSelection
		{
			get
			{
				return variableToken;
			}
		}

		/// <summary>
		/// Inserts an viewport at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="newViewport">The viewport to insert.</param>
		protected override void InsertItem(int index, PdfViewport newViewport)
		{
			base.InsertItem(index, newViewport);

			// A dictionary already in the array is not added again, which keeps the array free of
			// duplicates; the managed list, however, can still hold the same viewport twice.
			if (variableToken.IndexOf(newViewport.ViewportDictionary) == -1)
			{
				variableToken.Insert(index, newViewport.ViewportDictionary);
			}
		}

		/// <summary>
		/// Sets the viewport at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be updated.</param>
		/// <param name="viewport">The viewport to update.</param>
		protected override void SetItem(int index, PdfViewport viewport)
		{
			// The old viewport's dictionary in the array is replaced by the new one at its position.
			PdfViewport oldViewport = this[index];
			int arrayIndex = variableToken.IndexOf(oldViewport.ViewportDictionary);
			base.SetItem(index, viewport);
			if (arrayIndex != -1)
			{
				variableToken.Remove(oldViewport.ViewportDictionary);
				variableToken.Insert(arrayIndex, viewport.ViewportDictionary);
			}
		}

		/// <summary>
		/// Removes the viewport at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			// The item is read before removal because its dictionary is needed to find and drop
			// the array entry.
			PdfViewport viewport = this[index];
			base.RemoveItem(index);
			variableToken.Remove(viewport.ViewportDictionary);
		}

		/// <summary>
		/// Removes all viewports from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();

			variableToken.Clear();
		}
	}
}
