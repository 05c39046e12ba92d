/*
 * Presents glyphs read-only to callers while letting assembly code insert and remove items in
 * place.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public sealed class PdfTextGlyphCollection : ReadOnlyCollection<PdfTextGlyph>
	{
		internal PdfTextGlyphCollection(IList<PdfTextGlyph> list) : base(list)
		{
		}

		internal void InsertItem(int index, PdfTextGlyph item)
		{
			// Edits the wrapped list itself, so that list must be resizable.
			Items.Insert(index, item);
		}

		internal void RemoveItem(int index)
		{
			Items.RemoveAt(index);
		}
	}
}
