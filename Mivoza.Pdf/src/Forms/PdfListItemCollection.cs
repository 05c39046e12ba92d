/*
 * Keeps the field's item list and its Opt array in step, so each item occupies the same index in
 * both. An insert or replace writes a [Value, Name] pair at that index, and a removal deletes the
 * same index. BatchBuildMenu turns off the insert, replace and remove writes while PopulateField
 * adds items read from Opt. Every change requires the field's FieldDictionary to hold an Opt
 * array.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents list box/combo box item collection.
	/// </summary>
	public class PdfListItemCollection : Collection<PdfListItem>
	{
		PdfListField field;
		bool suspendSync;

		#region Internal constructors
		internal PdfListItemCollection(PdfListField field)
		{
			this.field = field;
		}
		#endregion

		#region Internal properties

		/// <summary>
		/// While this is true, InsertItem, SetItem and RemoveItem change only the in-memory list.
		/// PopulateField sets it to true before adding items and back to false afterwards.
		/// </summary>
		internal bool BatchBuildMenu
		{
			get
			{
				return this.suspendSync;
			}
			set
			{
				this.suspendSync = value;
			}
		}
		#endregion

		#region Protected methods
		protected override void InsertItem(int index, PdfListItem newItem)
		{
			if (!this.suspendSync)
			{
				PdfCosArray options = this.field.FieldDictionary[PdfNames.Opt] as PdfCosArray;
				PdfCosArray valueAndName = new PdfCosArray();
				valueAndName.Add(new PdfCosString(newItem.Value));
				valueAndName.Add(new PdfCosString(newItem.Name));
				options.Insert(index, valueAndName);
			}
			base.InsertItem(index, newItem);
		}

		protected override void SetItem(int index, PdfListItem newItem)
		{
			if (!this.suspendSync)
			{
				PdfCosArray options = this.field.FieldDictionary[PdfNames.Opt] as PdfCosArray;
				PdfCosArray valueAndName = new PdfCosArray();
				valueAndName.Add(new PdfCosString(newItem.Value));
				valueAndName.Add(new PdfCosString(newItem.Name));
				options[index] = valueAndName;
			}
			base.SetItem(index, newItem);
		}

		protected override void RemoveItem(int index)
		{
			if (!this.suspendSync)
			{
				(this.field.FieldDictionary[PdfNames.Opt] as PdfCosArray).RemoveAt(index);
			}
			base.RemoveItem(index);
		}

		/// <summary>
		/// Clearing always empties Opt, whatever BatchBuildMenu is set to.
		/// </summary>
		protected override void ClearItems()
		{
			(this.field.FieldDictionary[PdfNames.Opt] as PdfCosArray).Clear();
			base.ClearItems();
		}
		#endregion

		/// <summary>
		/// Searches in order and returns the index of the first item whose Value equals the string,
		/// or -1 if none does. A null value never matches, because item values are never null.
		/// </summary>
		internal int ConnectRegistry(string value)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].Value == value)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
