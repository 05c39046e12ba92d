using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The document catalog. Besides its entries it collects the indirect objects reachable
	/// from it, which are the objects a save writes.
	/// </summary>
	internal class PdfCatalog : PdfCosDictionaryContainer
	{
		/// <summary>
		/// Creates an empty catalog.
		/// </summary>
		internal PdfCatalog()
		{
		}

		/// <summary>
		/// Creates the catalog from the root dictionary of a loaded file.
		/// </summary>
		internal PdfCatalog(PdfCosDictionary root)
			: base(root)
		{
		}

		/// <summary>
		/// Returns the catalog and every indirect object reachable from it, each once and in the
		/// order met (depth first), marking them as processed in the save context.
		/// </summary>
		internal LinkedList<AddinEditor> GenerateBitmap(PdfSaveContext saveContext)
		{
			LinkedList<AddinEditor> result = new LinkedList<AddinEditor>();
			Stack<PdfCosObject> pending = new Stack<PdfCosObject>();
			pending.Push(this);
			while (pending.Count > 0)
			{
				PdfCosObject current = pending.Pop();
				AddinEditor indirect = current as AddinEditor;
				if (indirect != null)
				{
					if (!indirect.ProcessObject(saveContext))
					{
						continue;
					}
					result.AddLast(indirect);
				}

				PushChildren(current, pending);
			}

			return result;
		}

		/// <summary>
		/// Returns the catalog and every indirect object reachable from it, each once.
		/// </summary>
		internal Dictionary<AddinEditor, bool> GenerateBitmap()
		{
			return GenerateBitmap(this);
		}

		/// <summary>
		/// Returns the given object, when it is indirect, and every indirect object reachable
		/// from it, each once.
		/// </summary>
		internal static Dictionary<AddinEditor, bool> GenerateBitmap(PdfCosObject root)
		{
			Dictionary<AddinEditor, bool> result = new Dictionary<AddinEditor, bool>();
			HashSet<PdfCosObject> visited = new HashSet<PdfCosObject>();
			Stack<PdfCosObject> pending = new Stack<PdfCosObject>();
			pending.Push(root);
			while (pending.Count > 0)
			{
				PdfCosObject current = pending.Pop();
				if (((current is PdfCosDictionary) || (current is PdfCosArray)) && !visited.Add(current))
				{
					continue;
				}

				AddinEditor indirect = current as AddinEditor;
				if (indirect != null)
				{
					result[indirect] = true;
				}

				PushChildren(current, pending);
			}

			return result;
		}

		/// <summary>
		/// Pushes the values of a dictionary or array in reverse order, so they are popped in
		/// their own order.
		/// </summary>
		private static void PushChildren(PdfCosObject current, Stack<PdfCosObject> pending)
		{
			PdfCosDictionary dictionary = current as PdfCosDictionary;
			if (dictionary != null)
			{
				List<PdfCosObject> values = new List<PdfCosObject>(dictionary.Items.Values);
				for (int i = values.Count - 1; i >= 0; i--)
				{
					pending.Push(values[i]);
				}
				return;
			}

			PdfCosArray array = current as PdfCosArray;
			if (array != null)
			{
				for (int i = array.Length - 1; i >= 0; i--)
				{
					if (array[i] != null)
					{
						pending.Push(array[i]);
					}
				}
			}
		}
	}
}
