/*
 * Creates and loads list box fields and applies imported FDF state to them. The public constructor
 * builds a new merged field-and-widget dictionary with an empty option list, then gives the first
 * widget a default font and text colour. The internal constructor wraps a dictionary that already
 * exists and rebuilds the items and selection from it through PopulateField. ImportFdfState maps
 * the imported values onto item indexes and then applies the imported Sort and
 * CommitOnSelectionChange bits.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents list box form field.
	/// </summary>
	public class PdfListBoxField : PdfListField
	{
		/// <summary>
		/// Initializes new instance of the <see cref="PdfListBoxField"/> class.
		/// </summary>
		/// <param name="name">Form field name.</param>
		public PdfListBoxField(string name) : base(name)
		{
			this.HideServer(name);

			this.Type = PdfFieldType.ListBox;

			// One dictionary serves as both the choice field (FT Ch) and its widget annotation
			// (Type Annot, Subtype Widget).
			FieldDictionary[PdfNames.FT] = PdfNames.Ch;
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			// The 0 0 1 1 rectangle is only a placeholder size, and F 4 sets the annotation's
			// Print flag.
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
			FieldDictionary[PdfNames.T] = new PdfCosString(name);
			PdfCosArray opt = new PdfCosArray();
			// The Opt array has to exist before any item is added, because PdfListItemCollection
			// casts FieldDictionary[Opt] and writes every inserted item into it.
			FieldDictionary[PdfNames.Opt] = opt;

			PdfCosDictionary bs = new PdfCosDictionary();
			bs[PdfNames.S] = PdfNames.S;
			bs[PdfNames.W] = new PdfCosNumber(1);
			FieldDictionary[PdfNames.BS] = bs;

			this.RootDictionary = PdfFormFieldHelper.ExpandDottedName(this.FieldDictionary);

			this.LoadWidgets();

			// Widgets[0] exists only after LoadWidgets has run, so these two lines must stay after
			// that call.
			this.Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			this.Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfListBoxField"/> class.
		/// </summary>
		/// <param name="name">Form field name.</param>
		/// <param name="dictionary">Form field dictionary.</param>
		/// <param name="assignName">Whether the field name should be assigned.</param>
		internal PdfListBoxField(string name, PdfCosDictionary dictionary, bool assignName) : base(name)
		{
			this.Type = PdfFieldType.ListBox;
			// A loaded dictionary may have no Opt entry, so an empty array is put in before the
			// items are read, in the same way the public constructor does.
			PdfCosArray opt = dictionary[PdfNames.Opt] as PdfCosArray;
			if (opt == null)
			{
				opt = new PdfCosArray();
				dictionary[PdfNames.Opt] = opt;
			}
			this.FieldDictionary = dictionary;

			if (assignName)
			{
				this.name = name;
				this.RootDictionary = PdfFormFieldHelper.ExpandDottedName(this.FieldDictionary);
			}

			this.LoadWidgets();
			this.PopulateField();
		}

		/// <summary>
		/// Gets or sets whether multi selection is enabled.
		/// </summary>
		/// <value>
		/// true if multi selection is enabled(multiple option items can be selected);otherwise false.
		/// </value>
		public bool MultiSelect
		{
			get
			{
				// 0x200000 is 1 << 21. Setting it leaves every other bit of FieldFlags unchanged.
				return (this.FieldFlags & 0x200000) == 0x200000;
			}
			set
			{
				int flags = this.FieldFlags;
				if (value)
				{
					flags |= 0x200000;
				}
				else
				{
					flags &= ~0x200000;
				}
				this.FieldFlags = flags;
			}
		}

		internal override void ImportFdfState(FdfFieldState fieldData)
		{
			// ReadOnly is lifted for the import because the SearchSymbol setter ignores writes
			// while ReadOnly is true. It is restored afterwards.
			var readOnly = this.ReadOnly;
			this.ReadOnly = false;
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
					// Values that match no item's Value give -1 and are dropped. With items a, b,
					// c and imported values c, x, a, the list becomes [2, 0], which
					// SelectedIndexes sorts to [0, 2].
					selectedIndex = this.items.ConnectRegistry(fieldData.Values[i]);
					if (selectedIndex != -1)
					{
						selectedIndexList.Add(selectedIndex);
					}
				}

				// If nothing matched, the current selection is left as it was instead of being
				// cleared.
				if (selectedIndexList.Count > 0)
				{
					this.SelectedIndexes = selectedIndexList.ToArray();
				}
			}
			this.ReadOnly = readOnly;
			base.ImportFdfState(fieldData);

			// long.MaxValue marks a flag word as absent. A full FieldFlags word sets both bits
			// outright and returns, so any set or clear masks are then ignored.
			if (fieldData.FieldFlags != long.MaxValue)
			{
				this.Sort = (fieldData.FieldFlags & 0x80000) == 0x80000;
				this.CommitOnSelectionChange = (fieldData.FieldFlags & 0x4000000) == 0x4000000;
				return;
			}
			else if (fieldData.SetFieldFlags != long.MaxValue)
			{
				// Set bits can only turn a property on. For example, SetFieldFlags 0x80000 turns
				// Sort on and leaves CommitOnSelectionChange as it was.
				this.Sort |= (fieldData.SetFieldFlags & 0x80000) == 0x80000;
				this.CommitOnSelectionChange |= (fieldData.SetFieldFlags & 0x4000000) == 0x4000000;
			}
			if (fieldData.ClearFieldFlags != long.MaxValue)
			{
				// Clear bits can only turn a property off. For example, ClearFieldFlags 0x4000000
				// turns CommitOnSelectionChange off.
				this.Sort &= !((fieldData.ClearFieldFlags & 0x80000) == 0x80000);
				this.CommitOnSelectionChange &= !((fieldData.ClearFieldFlags & 0x4000000) == 0x4000000);
			}
		}
	}
}
