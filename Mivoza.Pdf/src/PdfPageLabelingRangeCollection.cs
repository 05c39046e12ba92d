using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// The page labeling ranges of a document, read from the catalog's /PageLabels number
	/// tree.
	/// </summary>
	public class PdfPageLabelingRangeCollection : Collection<PdfPageLabelingRange>
	{
		internal PdfPageLabelingRangeCollection(PdfCosDictionary catalog)
		{
			PdfCosDictionary tree = catalog[PdfNames.PageLabels] as PdfCosDictionary;
			if (tree == null)
			{
				return;
			}

			// Nodes are compared by reference, so a /Kids cycle, or a node shared by two parents,
			// is read only once.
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

				PdfCosArray nums = node[PdfNames.Nums] as PdfCosArray;
				if (nums != null)
				{
					// /Nums holds key and label pairs. A trailing odd element and pairs of the
					// wrong types are skipped.
					for (int i = 0; i + 1 < nums.Length; i += 2)
					{
						PdfCosNumber start = nums[i] as PdfCosNumber;
						PdfCosDictionary label = nums[i + 1] as PdfCosDictionary;
						if ((start != null) && (label != null))
						{
							Add(new PdfPageLabelingRange((int)start.Value, label));
						}
					}
				}

				PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
				if (kids != null)
				{
					// Kids are pushed in reverse so they pop in array order. Ranges come out
					// depth-first, with each node's own /Nums before its kids.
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
	}
}
