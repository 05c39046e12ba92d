using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents CheckBox field.
	/// </summary>
	public class PdfCheckBoxField : PdfField
	{
		/// <summary>
		/// Initializes a new instance of the PdfCheckBoxField class with specified name.
		/// </summary>
		/// <param name="name">Field name.</param>
		public PdfCheckBoxField(string name) : base(name)
		{
			HideServer(name);

			Type = PdfFieldType.CheckBox;

			// A /Btn field with neither the radio (bit 16) nor the push button (bit 17) flag is a
			// check box; it starts unchecked.
			CosDictionary[PdfNames.FT] = PdfNames.Btn;
			CosDictionary[PdfNames.T] = new PdfCosString(name);
			CosDictionary[PdfNames.V] = PdfNames.Off;
			CosDictionary[PdfNames.Kids] = new PdfCosArray();

			RootDictionary = PdfFormFieldHelper.ExpandDottedName(CosDictionary);
		}

		internal PdfCheckBoxField(string name, PdfCosDictionary dictionary, bool isHierarchical) : base(name)
		{
			HideServer(name);

			Type = PdfFieldType.CheckBox;
			FieldDictionary = dictionary;

			// Only hierarchical fields keep the given name and attach to the scope.
			if (isHierarchical)
			{
				this.name = name;
				RootDictionary = PdfFormFieldHelper.ExpandDottedName(CosDictionary);
			}

			LoadWidgets();
		}

		/// <summary>
		/// Gets or sets checkbox state; it reads checked when any of its widgets is checked.
		/// </summary>
		public bool Checked
		{
			get
			{
				bool result = false;

				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfCheckWidget widget = Widgets[i] as PdfCheckWidget;

					result = (result || widget.Checked);
				}

				return result;
			}

			set
			{
				for (int i = 0; i < Widgets.Count; i++)
				{
					(Widgets[i] as PdfCheckWidget).Checked = value;
				}
			}
		}

		/// <summary>
		/// Gets widget field value: the export value of the checked widget, "" when none is.
		/// </summary>
		protected override object GetFieldValue()
		{
			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfCheckWidget widget = Widgets[i] as PdfCheckWidget;

				if (widget.Checked)
				{
					return widget.ExportValue;
				}
			}

			return "";
		}

		/// <summary>
		/// Sets widget field value: a bool checks or clears the box, text checks the widget with
		/// that export value.
		/// </summary>
		protected override void SetFieldValue(object value)
		{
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
				PdfCheckWidget widget = Widgets[i] as PdfCheckWidget;
				if (widget.ExportValue == stringValue)
				{
					widget.Checked = true;
					return;
				}
			}
		}
	}
}
