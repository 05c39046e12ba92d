using System;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// The items of the document outline or the child items of an outline item. Changes are
	/// written through to the outline dictionaries (/First, /Last, /Prev, /Next, /Parent,
	/// /Count).
	/// </summary>
	public class PdfOutlineItemCollection : Collection<PdfOutlineItem>
	{
		private PdfOutlineItem parent;
		private PdfFixedDocument document;
		private bool loading;

		internal PdfOutlineItemCollection(PdfOutlineItem parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// The document whose /Outlines root holds the top-level items; null for child items and
		/// for detached outlines.
		/// </summary>
		internal PdfFixedDocument UpdateActivator
		{
			get { return document; }
			set { document = value; }
		}

		/// <summary>
		/// True while items are loaded from a file: their dictionaries are already linked.
		/// </summary>
		internal bool DisposeSymbol
		{
			get { return loading; }
			set { loading = value; }
		}

		/// <summary>
		/// The item owning this collection; null for the top level.
		/// </summary>
		internal PdfOutlineItem ConnectRegistry
		{
			get { return parent; }
		}

		protected override void InsertItem(int index, PdfOutlineItem item)
		{
			base.InsertItem(index, item);
			if (!loading)
			{
				item.Parent = parent;
				Relink();
			}
		}

		protected override void SetItem(int index, PdfOutlineItem item)
		{
			base.SetItem(index, item);
			item.Parent = parent;
			Relink();
		}

		protected override void RemoveItem(int index)
		{
			PdfOutlineItem item = this[index];
			base.RemoveItem(index);
			item.ItemDictionary[PdfNames.Prev] = null;
			item.ItemDictionary[PdfNames.Next] = null;
			Relink();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			Relink();
		}

		/// <summary>
		/// Writes the sibling chain and the first/last/count entries of the owner.
		/// </summary>
		private void Relink()
		{
			PdfCosDictionary owner = parent != null ? parent.ItemDictionary : OutlineRoot();
			for (int i = 0; i < Count; i++)
			{
				PdfCosDictionary item = this[i].ItemDictionary;
				if ((parent == null) && (owner != null))
				{
					item[PdfNames.Parent] = owner;
				}
				item[PdfNames.Prev] = i > 0 ? this[i - 1].ItemDictionary : null;
				item[PdfNames.Next] = i < Count - 1 ? this[i + 1].ItemDictionary : null;
			}

			if (owner == null)
			{
				return;
			}

			owner[PdfNames.First] = Count > 0 ? this[0].ItemDictionary : null;
			owner[PdfNames.Last] = Count > 0 ? this[Count - 1].ItemDictionary : null;
			if (parent != null)
			{
				// A negative count keeps the item collapsed.
				parent.CountEntry = parent.Expanded ? Count : -Count;
			}
			else
			{
				owner[PdfNames.Count] = new PdfCosNumber(VisibleCount(this));
			}
		}

		private PdfCosDictionary OutlineRoot()
		{
			if (document == null)
			{
				return null;
			}

			PdfCosDictionary root = document.CosDictionary[PdfNames.Outlines] as PdfCosDictionary;
			if (root == null)
			{
				root = new PdfCosDictionaryContainer();
				root[PdfNames.Type] = PdfNames.Outlines;
				document.CosDictionary[PdfNames.Outlines] = root;
			}
			return root;
		}

		/// <summary>
		/// Items shown when the outline opens: every item of this level plus the items under
		/// expanded ones.
		/// </summary>
		private static int VisibleCount(PdfOutlineItemCollection items)
		{
			int count = items.Count;
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Expanded)
				{
					count += VisibleCount(items[i].Items);
				}
			}
			return count;
		}
	}
}
