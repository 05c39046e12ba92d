/*
 * Radio-button field whose selection lives in its kid widgets: reading scans the widgets for the
 * first checked one, and writing sets a widget's Checked. Two behaviour switches are bits 14 and
 * 25 of the field flags. SelectedValue maps export values to widget indices and serves FDF and
 * XFDF import, which clear ReadOnly around the write. GetFieldValue and SetFieldValue expose the
 * same state through export values or a bool.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents RadioButton field.
	/// </summary>
	public class PdfRadioButtonField : PdfField
	{
		/// <summary>
		/// Initializes a new instance of the PdfRadioButtonField class with specified name.
		/// </summary>
		/// <param name="name">Field name.</param>

		public PdfRadioButtonField(string name) : base(name)
		{
			HideServer(name);

			Type = PdfFieldType.RadioButton;

			CosDictionary[PdfNames.FT] = PdfNames.Btn;
			CosDictionary[PdfNames.T] = new PdfCosString(name);
			CosDictionary[PdfNames.V] = PdfNames.Off;
			CosDictionary[PdfNames.Kids] = new PdfCosArray();
			// 32768 is 1 << 15; the properties below use bits 14 and 25 of the same /Ff value.
			CosDictionary[PdfNames.Ff] = new PdfCosNumber((int)32768);   // radio button

			RootDictionary = PdfFormFieldHelper.ExpandDottedName(CosDictionary);
		}

		/// <summary>
		/// Wraps an existing dictionary; name and root dictionary are set only for hierarchical
		/// fields, and LoadWidgets fills Widgets.
		/// </summary>
		internal PdfRadioButtonField(string name, PdfCosDictionary dictionary, bool isHierarchical) : base(name)
		{
			HideServer(name);

			Type = PdfFieldType.RadioButton;
			FieldDictionary = dictionary;

			if (isHierarchical)
			{
				this.name = name;
				RootDictionary = PdfFormFieldHelper.ExpandDottedName(CosDictionary);
			}

			LoadWidgets();
		}

		/// <summary>
		/// Gets or sets a value that determines if checked radio button can be unchecked in Adobe Acrobat.
		/// </summary>
		public bool NoToggleToOff
		{
			get
			{
				// Bit 14 is 0x4000 (16384). The setter reads, changes and writes back FieldFlags,
				// so other bits keep their values.
				return ((FieldFlags & (1 << 14)) == (1 << 14));
			}

			set
			{
				int flags = FieldFlags;

				if (value)
				{
					flags |= (1 << 14);
				}
				else
				{
					flags &= ~(1 << 14);
				}

				FieldFlags = flags;
			}
		}

		/// <summary>
		/// Gets or sets a value that determines if radio buttons are linked together (selecting one will deselect another).
		/// </summary>
		public bool RadiosInUnison
		{
			get
			{
				// Bit 25 is 33554432.
				return ((FieldFlags & (1 << 25)) == (1 << 25));
			}

			set
			{
				int flags = FieldFlags;

				if (value)
				{
					flags |= (1 << 25);
				}
				else
				{
					flags &= ~(1 << 25);
				}

				FieldFlags = flags;
			}
		}

		/// <summary>
		/// Gets or sets selected radio button index.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				int result = -1;

				// Index of the first checked widget, or -1 when none is checked.
				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfRadioButtonWidget widget = Widgets[i] as PdfRadioButtonWidget;
					if (widget.Checked)
					{
						result = i;
						break;
					}
				}

				return result;
			}

			set
			{
				// Valid range is -1 to Count - 1: with 3 widgets, 3 throws and -1 unchecks every
				// widget.
				if ((value < -1) || (value >= Widgets.Count))
				{
					throw new ArgumentOutOfRangeException("SelectedIndex", "SelectedIndex is out of range.");
				}

				if (value == -1)
				{
					Checked = false;
					return;
				}

				PdfRadioButtonWidget widget = Widgets[value] as PdfRadioButtonWidget;
				// Only the chosen widget is set here; nothing in this method unchecks the others.
				widget.Checked = true;
			}
		}

		internal string SelectedValue
		{
			get
			{
				if (SelectedIndex != -1)
				{
					// Export value of the first checked widget, or null when none is checked.
					return (Widgets[SelectedIndex] as PdfCheckWidget).ExportValue;
				}

				return null;
			}

			set
			{
				// Null or "Off" clears the selection.
				if ((value == null) || (value == "Off"))
				{
					SelectedIndex = -1;
					return;
				}

				bool found = false;

				// With duplicate export values the first match wins.
				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfCheckWidget widget = Widgets[i] as PdfCheckWidget;
					if (widget.ExportValue == value)
					{
						SelectedIndex = i;
						found = true;
						break;
					}
				}

				// An unmatched empty string clears the selection, while any other unmatched value
				// throws, e.g. "Maybe" when no widget exports it.
				if (!found)
				{
					if (value != string.Empty)
					{
						throw new ArgumentOutOfRangeException("SelectedValue", "Field \"" + Name + "\" does not contain the value \"" + value + "\"");
					}

					SelectedIndex = -1;
				}
			}
		}

		/// <summary>
		/// Gets or sets checkbox state.
		/// </summary>
		public bool Checked
		{
			get
			{
				bool result = false;

				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfRadioButtonWidget widget = Widgets[i] as PdfRadioButtonWidget;

					// True when any widget is checked. The setter gives every widget the same
					// value, so true checks them all.
					result = (result || widget.Checked);
				}

				return result;
			}

			set
			{
				for (int i = 0; i < Widgets.Count; i++)
				{
					(Widgets[i] as PdfRadioButtonWidget).Checked = value;
				}
			}
		}

		/// <summary>
		/// Gets widget field value.
		/// </summary>
		protected override object GetFieldValue()
		{
			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfRadioButtonWidget buttonWidget = Widgets[i] as PdfRadioButtonWidget;

				if (buttonWidget.Checked)
				{
					return buttonWidget.ExportValue;
				}
			}

			// Empty string rather than null when nothing is checked.
			return "";
		}

		/// <summary>
		/// Sets widget field value.
		/// </summary>
		protected override void SetFieldValue(object value)
		{
			// Null unchecks all and a bool sets all. Any other value is turned into a string:
			// every widget is unchecked, then the first widget with that export value is checked,
			// and with no match all stay unchecked.
			if (value == null)
			{
				Checked = false;
				return;
			}

			if (value.GetType() == typeof(bool))
			{
				Checked = (bool)value;
				return;
			}

			string stringValue = value.ToString();
			Checked = false;

			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfRadioButtonWidget widget = Widgets[i] as PdfRadioButtonWidget;
				if (widget.ExportValue == stringValue)
				{
					widget.Checked = true;
					return;
				}
			}
		}

		protected override void SetFieldDefaultValue(object value)
		{
			// The != here compares object references, so only the very same object as Value is
			// skipped. Null is stored as an empty name.
			if (value != Value)
			{
				string defaultValue = value != null ? value.ToString() : "";
				CosDictionary[PdfNames.DV] = new PdfCosName(defaultValue);
			}
		}

		internal override void ImportFdfState(FdfFieldState formFillingData)
		{
			// ReadOnly is lifted so the import can change the selection, then restored before the
			// base import runs.
			bool tmpReadOnly = ReadOnly;
			ReadOnly = false;

			if (formFillingData.Value.Length > 0)
			{
				// A leading slash is dropped, e.g. "/Yes" selects the widget exporting "Yes"; an
				// empty value leaves the selection as it is.
				int offset = formFillingData.Value.StartsWith("/") ? 1 : 0;
				SelectedValue = formFillingData.Value.Substring(offset);
			}

			ReadOnly = tmpReadOnly;
			base.ImportFdfState(formFillingData);

			// long.MaxValue marks flags that were not given; a full flag value sets NoToggleToOff
			// straight from its 0x4000 bit.
			if (formFillingData.FieldFlags != long.MaxValue)
			{
				NoToggleToOff = ((formFillingData.FieldFlags & 0x4000) == 0x4000);
			}
			else
			{
				// When both bounds are given, the max bound is applied last, so a bit in both
				// ends cleared.
				if (formFillingData.SetFieldFlags != long.MaxValue)
				{
					NoToggleToOff |= ((formFillingData.SetFieldFlags & 0x4000) == 0x4000);
				}

				if (formFillingData.ClearFieldFlags != long.MaxValue)
				{
					NoToggleToOff &= !((formFillingData.ClearFieldFlags & 0x4000) == 0x4000);
				}
			}
		}

		internal override void RemoveConfig(XfdfField formFillingData)
		{
			bool tmpReadOnly = ReadOnly;

			ReadOnly = false;

			// Goes through SelectedValue, so null or "Off" clears the selection and an unknown
			// non-empty value throws.
			SelectedValue = formFillingData.Value;

			ReadOnly = tmpReadOnly;
		}
	}
}
