using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents calculated fields collection.
	/// </summary>
	public class PdfCalculatedFieldCollection : Collection<PdfField>
	{
		internal PdfCalculatedFieldCollection(PdfForm parentForm)
		{
			this.parentForm = parentForm;

			if (parentForm != null)
			{
				PdfCosArray coArray = parentForm.CosDictionary[PdfNames.CO] as PdfCosArray;

				if (coArray == null)
				{
					coArray = new PdfCosArray();

					parentForm.CosDictionary[PdfNames.CO] = coArray;
				}

				// Fields already listed in the calculation order are taken in without being
				// added to the array a second time.
				for (int i = 0; i < coArray.Length; i++)
				{
					for (int j = 0; j < parentForm.Fields.Count; j++)
					{
						if (parentForm.Fields[j].CosDictionary == coArray[i])
						{
							Items.Add(parentForm.Fields[j]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Inserts calculated field.
		/// </summary>
		/// 
		protected override void InsertItem(int index, PdfField newItem)
		{
			if (IndexOf(newItem) == -1)
			{
				PdfCosArray coArray = parentForm.CosDictionary[PdfNames.CO] as PdfCosArray;

				if (coArray == null)
				{
					coArray = new PdfCosArray();

					parentForm.CosDictionary[PdfNames.CO] = coArray;
				}

				base.InsertItem(index, newItem);

				coArray.Insert(index, newItem.CosDictionary);
			}
		}

		/// <summary>
		/// Sets the calculated field at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to set.</param>
		/// <param name="newItem">The PdfField to set at the specified index.</param>
		protected override void SetItem(int index, PdfField newItem)
		{
			base.SetItem(index, newItem);

			PdfCosArray coArray = parentForm.CosDictionary[PdfNames.CO] as PdfCosArray;

			if (coArray == null)
			{
				coArray = new PdfCosArray();

				parentForm.CosDictionary[PdfNames.CO] = coArray;
			}

			coArray[index] = newItem.CosDictionary;

		}

		/// <summary>
		/// Removes the calculated field at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			((PdfCosArray)parentForm.CosDictionary[PdfNames.CO]).RemoveAt(index);
		}

		protected override void ClearItems()
		{
			parentForm.CosDictionary[PdfNames.CO] = null;

			base.ClearItems();
		}

		PdfForm parentForm;
	}
}
