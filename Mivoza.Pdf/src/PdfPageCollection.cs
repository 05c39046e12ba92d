using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.Actions;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents a list of PdfPage objects.
	/// </summary>
	public class PdfPageCollection : Collection<PdfPage>
	{
		#region Fields
		PdfFixedDocument _document;
		PdfCosDictionaryContainer _actualRoot;
		#endregion

		#region Constructors

		#region PdfPageCollection()
		/// <summary>
		/// Builds the collection from the pages already in the document. The page count is the
		/// list length when that list is present, and zero otherwise.
		/// </summary>
		internal PdfPageCollection(PdfFixedDocument document, bool root, bool progress, bool enableRegistry)
		{
			_document = document;

			// The root must be a dictionary container. A non-dictionary /Pages entry leaves this
			// null and the next line throws.
			_actualRoot = document.PdfFile.Catalog[PdfNames.Pages] as PdfCosDictionaryContainer;
			int count = _actualRoot.GetKeyValueAsInt("/Count", 0);
			PdfCosArray kids = _actualRoot[PdfNames.Kids] as PdfCosArray;
			// A root with no /Kids array gets an empty one and a zero /Count, so that later
			// inserts always find an array to work on.
			if (kids == null)
			{
				kids = new PdfCosArray();
				_actualRoot[PdfNames.Kids] = kids;
				_actualRoot[PdfNames.Count] = new PdfCosNumber(0);
			}

			if (document.PdfFile.FileParser != null)
			{
				count = document.PdfFile.FileParser.Pages.Count;
			}
			else
			{
				count = 0;
			}

			for (int i = 0; i < count; i++)
			{
				// The loop only runs when the list used for the count is present.
				PdfCosDictionaryContainer pageDictionary = document.PdfFile.FileParser.Pages[i] as PdfCosDictionaryContainer;
				int depth = root ? 3 : 0;
				PdfPage pdfPage = new PdfPage(pageDictionary, depth, progress, enableRegistry);
				pdfPage.Document = document;
				pdfPage.ContentStreamContainer.IsModified = false;
				// This calls the base insert directly, bypassing the override, because these pages
				// already sit in the page tree and already have Document set.
				base.InsertItem(i, pdfPage);
			}
		}
		#endregion
		#endregion

		#region Methods

		#region InsertItem
		/// <summary>
		/// Inserts an item into the System.Collections.Generic.List&lt;T&gt; at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="newItem">The object to insert. The value can be null for reference types.</param>
		protected override void InsertItem(int index, PdfPage newItem)
		{
			// A page can belong to only one document. Detach it by removing it first, which resets
			// Document to null.
			if (newItem.Document != null)
			{
				throw new InvalidOperationException("Page already belongs to a document.");
			}

			PdfCosArray kids = _actualRoot[PdfNames.Kids] as PdfCosArray;

			// A dictionary that is already among the root's kids is skipped silently, without
			// adding it to the list or the tree.
			if (kids.IndexOf(newItem.ContentStreamContainer) == -1)
			{
				base.InsertItem(index, newItem);

				// The first page goes straight under the root. Later pages are placed next to a
				// neighbour page in whatever intermediate node holds it.
				if (kids.Length == 0)
				{
					kids.Insert(index, newItem.ContentStreamContainer);
					newItem.ContentStreamContainer[PdfNames.Parent] = _actualRoot;
					_actualRoot[PdfNames.Count] = new PdfCosNumber(kids.Length);
				}
				else
				{
					// The base insert has already run, so the neighbour lookup in
					// InsertIntoPageTree sees the new page at this index.
					InsertIntoPageTree(index, newItem.CosDictionary);
				}

				newItem.Document = _document;

				// A field whose name already exists in the form is replaced on the page by the
				// document's field. This way both pages share one field object.
				for (int i = 0; i < newItem.Fields.Count; i++)
				{
					PdfField field = _document.Form.Fields[newItem.Fields[i].Name];
					_document.Form.Fields.DisposeSymbol(newItem.Fields[i]);
					if (field != null)
					{
						newItem.Fields.SaveToolbar(newItem.Fields[i]);
						newItem.Fields.NavigateMemory(i, field);
					}
				}

				// Optional content groups are merged by their underlying COS object. Known groups
				// are reused, and new ones are added to the document's list.
				if (newItem.OptionalContentGroups.Count > 0)
				{
					if (_document.OptionalContentProperties == null)
					{
						_document.OptionalContentProperties = new PdfOptionalContentProperties();
					}

					for (int i = 0; i < newItem.OptionalContentGroups.Count; i++)
					{
						PdfOptionalContentGroup ocg = _document.OptionalContentProperties.Groups.GetOptionalContentGroupForCosObject(newItem.OptionalContentGroups[i].GroupDictionary);
						if (ocg == null)
						{
							_document.OptionalContentProperties.Groups.Add(newItem.OptionalContentGroups[i]);
						}
						else
						{
							// This flag is set around the replacement and reset afterwards, so the
							// group swap is made in a special mode of the collection.
							newItem.OptionalContentGroups.BatchBuildMenu = true;
							newItem.OptionalContentGroups[i] = ocg;
							newItem.OptionalContentGroups.BatchBuildMenu = false;
						}
					}
				}
			}
		}
		#endregion

		#region SetItem
		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="newItem">The new value for the element at the specified index. The value can be null for reference types.</param>
		protected override void SetItem(int index, PdfPage newItem)
		{
			if (newItem.Document != null)
			{
				throw new InvalidOperationException("Page already belongs to a document.");
			}

			// Replace puts the new page in the old page's slot within the old page's parent node.
			// Without such a slot it writes into the root's /Kids at the same index.
			PdfPage oldItem = this[index];
			base.SetItem(index, newItem);

			PdfCosDictionary parent = oldItem.CosDictionary[PdfNames.Parent] as PdfCosDictionary;
			PdfCosArray kids = parent != null ? parent[PdfNames.Kids] as PdfCosArray : null;
			int kidIndex = kids != null ? kids.IndexOf(oldItem.CosDictionary) : -1;
			if (kidIndex != -1)
			{
				kids[kidIndex] = newItem.CosDictionary;
				newItem.CosDictionary[PdfNames.Parent] = parent;
			}
			else
			{
				kids = _actualRoot[PdfNames.Kids] as PdfCosArray;
				kids[index] = newItem.ContentStreamContainer;
				newItem.ContentStreamContainer[PdfNames.Parent] = _actualRoot;
				_actualRoot[PdfNames.Count] = new PdfCosNumber(kids.Length);
			}
			newItem.Document = _document;
		}
		#endregion

		#region RemoveItem
		/// <summary>
		/// Removes the element at the specified index of the System.Collections.ObjectModel.Collection&lt;T&gt;.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			// A page whose Graphics is null is treated as saved and cannot be removed.
			if (this[index].Graphics == null)
			{
				throw new InvalidOperationException("Page cannot be removed because it has been saved.");
			}

			// Fields and Document are cleared before the page leaves the list, so a removed page
			// can later be inserted into another document.
			this[index].Fields.Clear();
			this[index].Document = null;
			PdfPage page = this[index];
			base.RemoveItem(index);
			RemoveFromPageTree(page);
			ClearOutlineDestinations(_document.Outline, page);
		}
		#endregion

		#region ClearItems
		/// <summary>
		/// Removes all elements from the System.Collections.ObjectModel.Collection&lt;T&gt;.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			(_actualRoot[PdfNames.Kids] as PdfCosArray).Clear();
			_actualRoot[PdfNames.Count] = new PdfCosNumber(0);
		}
		#endregion

		#region BatchBuildMenu
		/// <summary>
		/// Returns the list index of the page backed by this dictionary, or -1. The match is by
		/// reference, not by value.
		/// </summary>
		internal Int32 BatchBuildMenu(PdfCosDictionary cosDictonary)
		{
			for (int i = 0; i < Count; i++)
			{
				if ((object)this[i].ContentStreamContainer == (object)cosDictonary)
				{
					return i;
				}
			}

			return -1;
		}
		#endregion

		#region Add()
		/// <summary>
		/// Adds a page to the collection.
		/// </summary>
		/// <returns>Page added.</returns>
		public PdfPage Add()
		{
			PdfPage page = new PdfPage();
			Add(page);
			return page;
		}
		#endregion

		#region InsertIntoPageTree
		/// <summary>
		/// The new page goes beside its list neighbour in that neighbour's parent node. It goes
		/// after the previous page, or before the following page when the index is 0. Then /Count
		/// is raised by one on every ancestor up to the root.
		/// </summary>
		private void InsertIntoPageTree(int index, PdfCosDictionary pageDictionary)
		{
			PdfPage connectedPage = null;
			int offset = 1;
			if (index > 0)
			{
				connectedPage = this[index - 1];
				offset = 1;
			}
			else
			{
				connectedPage = this[index + 1];
				offset = -1;
			}

			PdfCosDictionary parent = connectedPage.CosDictionary[PdfNames.Parent] as PdfCosDictionary;

			if (parent != null)
			{
				PdfCosArray kids = parent[PdfNames.Kids] as PdfCosArray;

				if (kids != null)
				{
					int currentIndex = kids.IndexOf(connectedPage.CosDictionary);
					// The offset of -1 means "before". Index 0 inserts before the neighbour, so
					// currentIndex + offset must stay at 0, not -1.
					if ((currentIndex == 0) && (offset == -1))
					{
						offset = 0;
					}

					kids.Insert(currentIndex + offset, pageDictionary);
					pageDictionary[PdfNames.Parent] = parent;
				}

				while (parent != null)
				{
					PdfCosNumber length = parent[PdfNames.Count] as PdfCosNumber;
					if (length != null)
					{
						parent[PdfNames.Count] = new PdfCosNumber(length.Value + 1);
					}

					parent = parent[PdfNames.Parent] as PdfCosDictionary;
				}
			}
		}
		#endregion

		#region RemoveFromPageTree
		/// <summary>
		/// Walks up the ancestors, lowering /Count by one on each. A node whose count reaches 0 is
		/// also removed from its own parent's kids. For example, a node holding one page drops from
		/// 1 to 0 and is unlinked one level up.
		/// </summary>
		private void RemoveFromPageTree(PdfPage page)
		{
			PdfCosDictionary lastParent = null;
			PdfCosDictionary current = page.CosDictionary;
			PdfCosDictionary parent = current[PdfNames.Parent] as PdfCosDictionary;

			while (parent != null)
			{
				lastParent = null;
				PdfCosNumber length = parent[PdfNames.Count] as PdfCosNumber;

				if (length != null)
				{
					double l = length.Value - 1;
					parent[PdfNames.Count] = new PdfCosNumber(l);
					lastParent = l == 0 ? parent : null;
				}

				PdfCosArray kids = parent[PdfNames.Kids] as PdfCosArray;

				if (kids != null)
				{
					if (current != null)
					{
						kids.Remove(current);
						current[PdfNames.Parent] = null;
					}
				}
				current = lastParent;
				parent = parent[PdfNames.Parent] as PdfCosDictionary;
			}
		}
		#endregion

		#region ClearOutlineDestinations
		/// <summary>
		/// Unlinks the removed page from top-level outline items only. Both a GoTo action and a
		/// direct destination are checked. Nested child items are not visited.
		/// </summary>
		private void ClearOutlineDestinations(PdfOutlineItemCollection outlineCollection, PdfPage page)
		{
			for (int i = 0; i < outlineCollection.Count; i++)
			{
				PdfPageDirectDestination pageDestination = null;
				PdfGoToAction goToAction = outlineCollection[i].Action as PdfGoToAction;
				if (goToAction != null)
				{
					pageDestination = goToAction.Destination as PdfPageDirectDestination;
				}
				else
				{
					pageDestination = outlineCollection[i].Destination as PdfPageDirectDestination;
				}

				if (pageDestination != null)
				{
					if (pageDestination.Page == page)
					{
						pageDestination.Page = null;
					}
				}
			}
		}
		#endregion

		#endregion
	}
}
