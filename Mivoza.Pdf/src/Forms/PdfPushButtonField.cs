using System;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents push button form field.
	/// </summary>
	public class PdfPushButtonField : PdfField
	{
		/// <summary>
		/// Initializes new instance of the <see cref="PdfPushButtonField"/> class.
		/// </summary>
		/// <param name="name">Form field name.</param>
		public PdfPushButtonField(string name) : base(name)
		{
			this.HideServer(name);

			this.Type = PdfFieldType.PushButton;

			FieldDictionary[PdfNames.FT] = PdfNames.Btn;
			// Bit 1 << 16 in Ff marks the button field as a push button.
			FieldDictionary[PdfNames.Ff] = new PdfCosNumber(1 << 16);
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			// Highlight mode is set to the name I.
			FieldDictionary[PdfNames.H] = PdfNames.I;
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
			FieldDictionary[PdfNames.T] = new PdfCosString(name);

			PdfCosDictionary bs = new PdfCosDictionary();
			bs[PdfNames.S] = PdfNames.S;
			bs[PdfNames.W] = new PdfCosNumber(1);
			FieldDictionary[PdfNames.BS] = bs;

			// FreePlugin is derived from the finished dictionary, so it has to come after every
			// entry above is set.
			this.RootDictionary = PdfFormFieldHelper.ExpandDottedName(this.FieldDictionary);

			this.LoadWidgets();

			// Widgets[0] exists only after LoadWidgets has run.
			this.Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			this.Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfPushButtonField"/> class.
		/// </summary>
		/// <param name="name">Form field name.</param>
		/// <param name="dictionary">Form field dictionary.</param>
		/// <param name="assignName">Whether the field name should be assigned.</param>
		internal PdfPushButtonField(string name, PdfCosDictionary dictionary, bool assignName) : base(name)
		{
			this.Type = PdfFieldType.PushButton;

			this.FieldDictionary = dictionary;

			if (assignName)
			{
				this.name = name;
				this.RootDictionary = PdfFormFieldHelper.ExpandDottedName(this.FieldDictionary);
			}

			this.LoadWidgets();
		}

		/// <summary>
		/// Gets or sets text that should be shown over the button.
		/// </summary>
		public String Caption
		{
			get
			{
				// This assumes that the first widget is a PdfPushButtonWidget. Any other widget
				// type gives a null reference.
				return (this.Widgets[0] as PdfPushButtonWidget).Caption;
			}
			set
			{
				(this.Widgets[0] as PdfPushButtonWidget).Caption = value;
			}
		}

		/// <summary>
		/// Gets or sets an alternate field name, which is used in place of the actual field name wherever the field shall be identified in the user interface.
		/// </summary>
		public override String AlternateName
		{
			get
			{
				String alternateName = base.AlternateName;
				// An empty alternate name falls back to the caption.
				if (alternateName == "")
				{
					alternateName = this.Caption;
				}
				return alternateName;
			}
			set
			{
				base.AlternateName = value;
			}
		}
	}
}
