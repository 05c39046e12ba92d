using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
	/// <summary>
	/// The files embedded in a document. Each file specification is also listed in the
	/// catalog's /AF array (associated files) when the catalog has one.
	/// </summary>
	public class PdfDocumentFileAttachmentCollection : Collection<PdfDocumentFileAttachment>
	{
		private PdfCosArray associatedFiles;

		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public PdfDocumentFileAttachmentCollection()
		{
		}

		/// <summary>
		/// Loads the /EmbeddedFiles name tree of the catalog.
		/// </summary>
		internal PdfDocumentFileAttachmentCollection(PdfCosDictionary catalog)
		{
			associatedFiles = catalog["/AF"] as PdfCosArray;
			PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
			PdfCosDictionary tree = names != null ? names[PdfNames.EmbeddedFiles] as PdfCosDictionary : null;
			if (tree == null)
			{
				return;
			}

			List<PdfCosDictionary> visited = new List<PdfCosDictionary>();
			Stack<PdfCosDictionary> pending = new Stack<PdfCosDictionary>();
			pending.Push(tree);
			while (pending.Count > 0)
			{
				PdfCosDictionary node = pending.Pop();
				if (visited.Exists(v => ReferenceEquals(v, node)))
				{
					continue;
				}
				visited.Add(node);

				PdfCosArray entries = node[PdfNames.Names] as PdfCosArray;
				if (entries != null)
				{
					for (int i = 0; i + 1 < entries.Length; i += 2)
					{
						PdfCosDictionary fileSpecification = entries[i + 1] as PdfCosDictionary;
						if (fileSpecification != null)
						{
							PdfDocumentFileAttachment attachment = new PdfDocumentFileAttachment(fileSpecification);
							PdfCosString key = entries[i] as PdfCosString;
							if (key != null)
							{
								attachment.NameKey = key;
							}
							Add(attachment);
						}
					}
				}

				PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
				if (kids != null)
				{
					for (int i = kids.Length - 1; i >= 0; i--)
					{
						PdfCosDictionary kid = kids[i] as PdfCosDictionary;
						if (kid != null)
						{
							pending.Push(kid);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the attachment stored under the given name, or null.
		/// </summary>
		public PdfDocumentFileAttachment this[string name]
		{
			get
			{
				for (int i = 0; i < Count; i++)
				{
					if (this[i].NameKey.Value == name)
					{
						return this[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The names array [key1 filespec1 key2 filespec2 ...] written as the /Names entry of
		/// the /EmbeddedFiles tree.
		/// </summary>
		internal PdfCosArray BatchBuildMenu
		{
			get
			{
				PdfCosArray result = new PdfCosArray();
				for (int i = 0; i < Count; i++)
				{
					result.Add(this[i].NameKey);
					result.Add(this[i].FileSpecification.Dictionary);
				}
				return result;
			}
		}

		/// <summary>
		/// Prepares the keys before saving: a missing key takes the file name (or a unique
		/// number), and the items are sorted by key as the name tree requires.
		/// </summary>
		internal void PrepareKeys()
		{
			for (int i = 0; i < Count; i++)
			{
				if (string.IsNullOrEmpty(this[i].NameKey.Value))
				{
					string fileName = this[i].FileName;
					this[i].NameKey.Value = string.IsNullOrEmpty(fileName) ? DateTime.Now.Ticks.ToString() + i.ToString() : fileName;
				}
			}

			List<PdfDocumentFileAttachment> items = new List<PdfDocumentFileAttachment>(this);
			items.Sort((x, y) => string.CompareOrdinal(x.NameKey.Value, y.NameKey.Value));
			for (int i = 0; i < items.Count; i++)
			{
				Items[i] = items[i];
			}
		}

		protected override void InsertItem(int index, PdfDocumentFileAttachment item)
		{
			base.InsertItem(index, item);
			if ((associatedFiles != null) && (associatedFiles.IndexOf(item.FileSpecification.Dictionary) == -1))
			{
				associatedFiles.Add(item.FileSpecification.Dictionary);
			}
		}

		protected override void RemoveItem(int index)
		{
			if (associatedFiles != null)
			{
				int position = associatedFiles.IndexOf(this[index].FileSpecification.Dictionary);
				if (position != -1)
				{
					associatedFiles.RemoveAt(position);
				}
			}
			base.RemoveItem(index);
		}
	}
}
