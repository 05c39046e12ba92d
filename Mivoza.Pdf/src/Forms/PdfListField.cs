/*
 * Holds what list box and combo box fields share: the item list, a single selected index together
 * with a multi-selection array, and the field flags for sorting, committing and editing. Item
 * edits go to the Opt array through PdfListItemCollection. Selection changes write /I (and /V for
 * multiple selections) and then rebuild every widget's appearance. PopulateField rebuilds the
 * items and the selection from a loaded dictionary without writing any entries back. String values
 * that come from SetFieldValue, XFDF or value arrays are mapped to item indexes by matching each
 * item's Value. When the edit flag is set, a string that matches no item is kept as an unlisted
 * value.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents base class for all list form fields.
	/// </summary>
	public abstract class PdfListField : PdfField
	{
		/// <summary>
		/// isUnlistedValue is true while the field holds a typed value that matches no item. edit
		/// mirrors the 0x40000 field flag, which PopulateField reads.
		/// </summary>
		protected bool isUnlistedValue;
		protected bool edit;
		internal PdfListItemCollection items;
		/// <summary>
		/// A selectedIndex of -1 means nothing is selected. selectedIndexes is either null or holds
		/// at least one index.
		/// </summary>
		protected int selectedIndex;
		protected int[] selectedIndexes;
		internal PdfListField(string name) : base(name)
		{
			this.edit = false;
			this.isUnlistedValue = false;
			this.items = new PdfListItemCollection(this);
			this.selectedIndex = -1;
			this.selectedIndexes = null;
		}

		#region Public properties

		/// <summary>
		/// Gets item collection.
		/// </summary>
		/// <value>Item collection.</value>
		public PdfListItemCollection Items
		{
			get
			{
				return this.items;
			}
		}

		/// <summary>
		/// Gets or sets whether items should be sorted automatically.
		/// </summary>
		public bool Sort
		{
			get
			{
				return (this.FieldFlags & 0x80000) == 0x80000;
			}
			set
			{
				int flags = this.FieldFlags;
				if (value)
				{
					flags |= 0x80000;
				}
				else
				{
					flags &= ~0x80000;
				}
				this.FieldFlags = flags;
			}
		}

		/// <summary>
		/// Gets or sets whether selected item should be commited on each selection change.
		/// </summary>
		public bool CommitOnSelectionChange
		{
			get
			{
				return (this.FieldFlags & 0x4000000) == 0x4000000;
			}
			set
			{
				int flags = this.FieldFlags;
				if (value)
				{
					flags |= 0x4000000;
				}
				else
				{
					flags &= ~0x4000000;
				}
				this.FieldFlags = flags;
			}
		}

		/// <summary>
		/// Gets or sets selected index.
		/// </summary>
		private int SelectedIndexInternal
		{
			get
			{
				return this.selectedIndex;
			}
			set
			{
				// The method does nothing when the index is unchanged, so setting the same value
				// twice does not rebuild the widgets.
				if (this.selectedIndex != value)
				{
					this.selectedIndex = value;
					this.selectedIndexes = value != -1 ? new[] { value } : null;
					// base.SetFieldValue is called instead of the override. The override routes
					// the value back into this property and SearchSymbol, so calling it here would
					// loop.
					base.SetFieldValue(this.selectedIndex != -1 ? this.SelectedItem.Value : null);

					for (int i = 0; i < this.Widgets.Count; i++)
					{
						this.Widgets[i].RebuildAppearance();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets selected index.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return this.selectedIndex;
			}
			set
			{
				// The valid range is -1 to Items.Count - 1. On an empty list, only -1 is accepted.
				if (value < -1 || value >= this.items.Count)
				{
					throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex can not be lower than -1 or greater than or equal to Items.Count");
				}
				this.isUnlistedValue = false;
				this.SelectedIndexInternal = value;

				PdfCosArray selectedIndexes = null;

				if (this.selectedIndex >= 0)
				{
					selectedIndexes = new PdfCosArray(new[] { (double)this.selectedIndex });
				}

				// /I is rewritten even when the index did not change. It holds one entry, or null
				// when nothing is selected.
				this.FieldDictionary[PdfNames.I] = selectedIndexes;
			}
		}

		/// <summary>
		/// Gets or sets selected index.
		/// </summary>
		public int[] SelectedIndexes
		{
			get
			{
				return this.selectedIndexes;
			}
			set
			{
				this.isUnlistedValue = false;
				PdfCosArray selectedIndexes = null;
				PdfCosArray selectedValues = null;
				List<int> selectedIndexList = new List<int>();
				if (value != null)
				{
					// Array.Sort sorts the caller's own array in place, so the first entry kept is
					// the smallest valid index.
					Array.Sort(value);
					selectedIndexes = new PdfCosArray();
					selectedValues = new PdfCosArray();

					// Negative indexes and indexes beyond the last item are dropped. With 4 items,
					// the value [5, -1, 2] becomes [2]. That gives selectedIndex 2, /I [2], and /V
					// holding the Value of item 2.
					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] >= 0)
						{
							if (value[i] < this.items.Count)
							{
								selectedIndexes.Add(new PdfCosNumber(value[i]));
								selectedValues.Add(new PdfCosString(this.items[value[i]].Value));
								selectedIndexList.Add(value[i]);
							}
						}
					}

					// If nothing valid remains, both arrays become null, so the selection is
					// cleared the same way as for a null value.
					if (selectedIndexes.Length == 0)
					{
						selectedIndexes = null;
					}
					if (selectedValues.Length == 0)
					{
						selectedValues = null;
					}

					if (selectedIndexList.Count != 0)
					{
						this.selectedIndex = selectedIndexList[0];
						this.selectedIndexes = selectedIndexList.ToArray();
					}
					else
					{
						this.selectedIndex = -1;
						this.selectedIndexes = null;
					}
				}
				else
				{
					this.selectedIndex = -1;
					this.selectedIndexes = null;
				}

				this.FieldDictionary[PdfNames.I] = selectedIndexes;
				this.FieldDictionary[PdfNames.V] = selectedValues;

				// The widgets are rebuilt on every call, even when the selection did not change.
				for (int i = 0; i < this.Widgets.Count; i++)
				{
					this.Widgets[i].RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets selected item. This value is default one("should be shown in the document") and can be null. Setting null means removing the current selection.
		/// </summary>
		public PdfListItem SelectedItem
		{
			get
			{
				if (this.selectedIndex == -1)
				{
					return null;
				}
				return this.items[this.selectedIndex];
			}
			set
			{
				// null, or an item that is not in the list, gives -1. Only null is allowed
				// through, and it clears the selection through SelectedIndex.
				int index = this.items.IndexOf(value);
				if (index == -1)
				{
					if (value != null)
					{
						throw new ArgumentOutOfRangeException("SelectedItem", "The item does not exist in the field.");
					}
				}
				this.isUnlistedValue = false;
				this.SelectedIndex = index;
			}
		}

		internal string SearchSymbol
		{
			get
			{
				// While an unlisted value is held, the getter returns that value as text, or an
				// empty string. Otherwise it returns the selected item's Value, or null when
				// nothing is selected.
				if (this.isUnlistedValue)
				{
					if (value == null)
					{
						return string.Empty;
					}
					return value.ToString();
				}
				if (this.selectedIndex == -1)
				{
					return null;
				}
				return this.items[this.selectedIndex].Value;
			}
			set
			{
				// Writes are ignored while the field is ReadOnly, which is why the import methods
				// lift that flag first.
				if (!this.ReadOnly)
				{
					if (value == null)
					{
						this.isUnlistedValue = false;
						this.SelectedIndexInternal = -1;
						return;
					}

					bool found = false;
					// The first item whose Value matches is selected through SelectedIndex, which
					// also writes /I.
					for (int i = 0; i < this.items.Count; i++)
					{
						if (this.items[i].Value == value)
						{
							this.SelectedIndex = i;
							found = true;
							break;
						}
					}
					// A value that matches no item clears the selection. It is kept as an unlisted
					// value only when the edit flag is set, and is otherwise dropped.
					if (!found)
					{
						this.SelectedIndexInternal = -1;
						if (this.edit)
						{
							this.isUnlistedValue = true;
							base.SetFieldValue(value);
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Collect data from PdfCosDictionary and populate ListBox or ComboBox.
		/// </summary>
		protected internal void PopulateField()
		{
			bool nullValue = true;
			string fieldValue = null;
			List<string> values = new List<string>();
			List<int> indexes = new List<int>();
			List<int> selectedList = new List<int>();

			// /V can be a single string or an array of strings. Both forms feed the values list.
			PdfCosString sValue = this.FieldDictionary[PdfNames.V] as PdfCosString;
			if (sValue != null)
			{
				fieldValue = sValue.Value;
				values.Add(fieldValue);
			}

			PdfCosArray svArray = this.FieldDictionary[PdfNames.V] as PdfCosArray;
			if (svArray != null)
			{
				// nullValue stays true only when /V is not an array and /I is absent. That case is
				// single-value mode, which matches fieldValue alone.
				nullValue = false;
				for (int i = 0; i < svArray.Length; i++)
				{
					sValue = svArray[i] as PdfCosString;
					if (sValue != null)
					{
						values.Add(sValue.Value);
					}
				}
			}

			PdfCosArray selectedIndexes = this.FieldDictionary[PdfNames.I] as PdfCosArray;
			if (selectedIndexes != null)
			{
				nullValue = false;
				indexes.AddRange(selectedIndexes.ToIntArray());
			}

			// The indexes in /I are trusted only when there is one per value. With /V [a] and /I
			// [0, 3], the indexes are discarded and the selection is made by value.
			if (indexes.Count != values.Count)
			{
				indexes.Clear();
			}

			this.edit = (this.FieldFlags & 0x40000) == 0x40000;

			// The items already come from Opt, so writing them back into Opt is suspended while
			// they are added.
			this.items.BatchBuildMenu = true;
			
			PdfCosArray options = this.FieldDictionary[PdfNames.Opt] as PdfCosArray;
			if (options != null)
			{
				for (int i = 0; i < options.Length; i++)
				{
					PdfListItem item = null;
					// An entry is either a pair [export value, display name] or a plain string. If
					// one part of a pair is missing, the other part is used for both.
					PdfCosArray array = (options.GetElement(i) as PdfCosArray);
					if (array != null)
					{
						// Export value and item name
						string exportValue = null;
						string itemName = null;

						// get export value
						PdfCosString cosString = array.GetElement(0) as PdfCosString;
						if (cosString != null)
						{
							exportValue = cosString.Value;
						}

						// get item name if available
						cosString = array.GetElement(1) as PdfCosString;
						if (cosString != null)
						{
							itemName = cosString.Value;
						}

						if (exportValue == null)
						{
							exportValue = itemName;
						}
						if (itemName == null)
						{
							itemName = exportValue;
						}

						if (exportValue != null && itemName != null)
						{
							item = new PdfListItem(itemName, exportValue);
						}
					}
					else
					{
						PdfCosString exportValue = options.GetElement(i) as PdfCosString;
						if (exportValue != null)
						{
							item = new PdfListItem(exportValue.Value, exportValue.Value);
							// A plain string entry is replaced in Opt by a pair made of that
							// string twice, so Opt ends up with only array entries for the items
							// it yields.
							array = new PdfCosArray();
							array.Add(new PdfCosString(exportValue.Value));
							array.Add(new PdfCosString(exportValue.Value));
							options[i] = array;
						}
					}
					if (item != null)
					{
						this.items.Add(item);
					}
				}
			}

			for (int i = 0; i < this.items.Count; i++)
			{
				// In single-value mode the loop keeps going after a match, so the last item with
				// that Value becomes selectedIndex, and selectedIndexes is not set.
				if (nullValue)
				{
					if (this.items[i].Value == fieldValue)
					{
						this.selectedIndex = i;
						continue;
					}
				}

				// When the /I indexes are kept, they decide the selection on their own. Values are
				// matched only when there are no indexes.
				if (indexes.Contains(i))
				{
					selectedList.Add(i);
				}
				else if (values.Contains(this.items[i].Value))
				{
					if (indexes.Count == 0)
					{
						selectedList.Add(i);
					}
				}
			}

			// The backing fields are assigned directly. This avoids writing /I or /V back to the
			// dictionary and rebuilding the widgets while the field is still loading.
			if (selectedList.Count > 0)
			{
				this.selectedIndex = selectedList[0];
				this.selectedIndexes = selectedList.ToArray();
			}

			this.items.BatchBuildMenu = false;
		}

		/// <summary>
		/// Sets field value.
		/// </summary>
		/// <param name="value">Field value.</param>
		protected override void SetFieldValue(object value)
		{
			if (value == null)
			{
				this.SelectedIndexInternal = -1;
				this.selectedIndexes = null;
				return;
			}
			// An int goes straight to SelectedIndexInternal and an int array to SelectedIndexes.
			// Any other object is matched as text through SearchSymbol.
			if (value is int)
			{
				this.SelectedIndexInternal = (int)value;
				return;
			}
			if (value is int[])
			{
				this.SelectedIndexes = (int[])value;
				return;
			}
			this.SearchSymbol = value.ToString();
		}

		internal override void RemoveConfig(XfdfField fieldData)
		{
			var readOnly = this.ReadOnly;
			this.ReadOnly = false;
			// With no value list, the single value goes through SearchSymbol. That clears the
			// selection when the value is null, and it can keep an unlisted value when the edit
			// flag is set.
			if (fieldData.Values == null)
			{
				this.SearchSymbol = fieldData.Value;
			}
			else
			{
				var selectedIndexList = new List<int>();
				int selectedIndex = -1;
				for (int i = 0; i < fieldData.Values.Length; i++)
				{
					// Each value is mapped to the first item with an equal Value. Values with no
					// match are skipped.
					selectedIndex = this.items.ConnectRegistry(fieldData.Values[i]);
					if (selectedIndex != -1)
					{
						selectedIndexList.Add(selectedIndex);
					}
				}

				// If no value matched, the current selection is kept unchanged.
				if (selectedIndexList.Count > 0)
				{
					this.SelectedIndexes = selectedIndexList.ToArray();
				}
			}
			this.ReadOnly = readOnly;
		}

		internal override void ResolveMemory(string[] values)
		{
			var readOnly = this.ReadOnly;
			this.ReadOnly = false;
			var selectedIndexList = new List<int>();
			int selectedIndex = -1;
			for (int i = 0; i < values.Length; i++)
			{
				// Same mapping as in RemoveConfig, but the values come in as a plain array. A null
				// array would fail on Length.
				selectedIndex = this.items.ConnectRegistry(values[i]);
				if (selectedIndex != -1)
				{
					selectedIndexList.Add(selectedIndex);
				}
			}

			if (selectedIndexList.Count > 0)
			{
				this.SelectedIndexes = selectedIndexList.ToArray();
			}
			this.ReadOnly = readOnly;
		}
	}
}
