/*
 * Wraps the /NA array of a 3D dictionary as a list of Pdf3DNode objects and keeps the two in step.
 * The constructor loads each dictionary entry already in /NA. Inserts, replacements, removals and
 * clears go through overrides that also edit the array, creating /NA when it is missing and
 * dropping it once it is empty.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{

	public class Pdf3DNodeCollection : Collection<Pdf3DNode>
	{
		private PdfCosDictionary variableToken;

		internal Pdf3DNodeCollection(PdfCosDictionary variableToken)
		{
			this.variableToken = variableToken;

			PdfCosArray value = (PdfCosArray)variableToken.GetKeyValueAsArray("/NA", null);

			if (value != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					if ((value[i] as PdfCosDictionary) != null)
					{
						Pdf3DNode item = new Pdf3DNode((PdfCosDictionary)value[i]);
						// Items.Add bypasses InsertItem, so loading doesn't write entries back
						// into the array they came from.
						Items.Add(item);
					}
				}
			}
		}

		protected override void InsertItem(int index, Pdf3DNode newItem)
		{
			PdfCosArray value = (PdfCosArray)variableToken.GetKeyValueAsArray("/NA", null);

			if (value == null)
			{
				value = new PdfCosArray();
				variableToken[PdfNames.NA] = value;
			}

			// A node whose dictionary is already in /NA is silently ignored, so no node can appear
			// twice.
			if (value.IndexOf(newItem.NodeDictionary) == -1)
			{
				base.InsertItem(index, newItem);

				value.Insert(index, newItem.NodeDictionary);
			}
		}

		protected override void SetItem(int index, Pdf3DNode newItem)
		{
			PdfCosArray value = (PdfCosArray)variableToken.GetKeyValueAsArray("/NA", null);

			if (value == null)
			{
				value = new PdfCosArray();
				variableToken[PdfNames.NA] = value;
			}

			base.SetItem(index, newItem);

			value[index] = newItem.NodeDictionary;
		}

		protected override void RemoveItem(int index)
		{
			Pdf3DNode removedItem = base[index];

			base.RemoveItem(index);

			PdfCosArray value = (PdfCosArray)variableToken.GetKeyValueAsArray("/NA", null);

			if (value != null)
			{
				value.Remove(removedItem.NodeDictionary);

				if (value.Length == 0)
				{
					variableToken[PdfNames.NA] = null;
				}
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();

			variableToken[PdfNames.NA] = null;
		}

	}

}
