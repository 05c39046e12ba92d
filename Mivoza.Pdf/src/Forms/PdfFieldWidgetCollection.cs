/*
 * Holds a field's widgets and keeps the PDF object graph consistent as the list changes. Inserting
 * checks that the widget is unowned and matches the field's type, then links its annotation
 * dictionary into the field's /Kids array, sets /Parent and assigns the widget's Field. Removing
 * undoes each of those links and also takes the widget off its page, and replacing or clearing
 * goes through the same removal path.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
	public class PdfFieldWidgetCollection : Collection<PdfFieldWidget>
	{
		/// <summary>
		/// The field that owns this collection; every inserted widget is pointed back at it.
		/// </summary>
		private PdfField field;

		internal PdfFieldWidgetCollection (PdfField field)
		{
			this.field = field;
		}

		protected override void InsertItem (int index, PdfFieldWidget newItem)
		{
			// A widget may belong to only one field at a time; the two messages distinguish adding
			// it twice from adding a widget owned by another field.
			if (newItem.Field != null)
			{
				if (newItem.Field == this.field)
				{
					throw new System.ArgumentException ("The field widget cannot be added twice to the same field");
				}
				else
				{
					throw new System.ArgumentException ("The field widget already belongs to another field. First remove the widget from the first field and then add it to this field.");
				}
			}

			// Each typed widget must match its field's type; a base PdfFieldWidget passes all of
			// these checks.
			if (this.field.Type != PdfFieldType.Signature && newItem is PdfSignatureWidget)
			{
				throw new System.ArgumentException ("A PdfSignatureWidget can be added only to a PdfSignatureField.");
			}

			if (this.field.Type != PdfFieldType.TextBox && newItem is PdfTextBoxWidget)
			{
				throw new System.ArgumentException ("A PdfTextBoxWidget can be added only to a PdfTextBoxField.");
			}

			if (this.field.Type != PdfFieldType.PushButton && newItem is PdfPushButtonWidget)
			{
				throw new System.ArgumentException ("A PdfPushButtonWidget can be added only to a PdfPushButtonField.");
			}

			if (this.field.Type != PdfFieldType.ComboBox && newItem is PdfComboBoxWidget)
			{
				throw new System.ArgumentException ("A PdfDropDownListWidget can be added only to a PdfDropDownListField.");
			}

			if (this.field.Type != PdfFieldType.CheckBox && newItem is PdfCheckBoxWidget)
			{
				throw new System.ArgumentException ("A PdfCheckBoxWidget can be added only to a PdfCheckBoxField.");
			}

			if (newItem is PdfRadioButtonWidget)
			{
				if (this.field.Type != PdfFieldType.RadioButton)
				{
					throw new System.ArgumentException ("A PdfRadioButtonItem can be added only to a PdfRadioButtonListField.");
				}
				else
				{
					// Radio button widgets are linked into an existing /Kids array here, before
					// the general step below; the IndexOf checks keep the dictionary from being
					// added twice.
					PdfCosArray kidsArray = this.field.FieldDictionary[PdfNames.Kids] as PdfCosArray;
					if (kidsArray != null)
					{
						if (kidsArray.IndexOf (newItem.AnnotationDictionary) == -1)
						{
							kidsArray.Add (newItem.AnnotationDictionary);
							newItem.AnnotationDictionary[PdfNames.Parent] = this.field.FieldDictionary;
						}
					}
				}
			}

			if (this.IndexOf (newItem) == -1)
			{
				// When a widget's dictionary is the field dictionary itself, it is not added to
				// /Kids and gets no /Parent.
				if (newItem.AnnotationDictionary != this.field.FieldDictionary)
				{
					// AttachStub is called before /Kids is read, and the dictionary is added only
					// if it is not already listed.
					this.field.AttachStub ();
					PdfCosArray kidsArray = this.field.FieldDictionary[PdfNames.Kids] as PdfCosArray;
					if (kidsArray.IndexOf (newItem.AnnotationDictionary) == -1)
					{
						kidsArray.Add (newItem.AnnotationDictionary);
						newItem.AnnotationDictionary[PdfNames.Parent] = this.field.FieldDictionary;
					}
				}

				base.InsertItem (index, newItem);
                // Field is set after the base insert; InsertItem requires Field to be null on
                // entry, so this assignment marks the widget as owned.
                newItem.Field = this.field;
				// NormalAppearance is read once the widget is linked to its field; the value is
				// not kept.
				PdfAnnotationAppearance normalAppearance = newItem.NormalAppearance;
			}
		}

		protected override void SetItem (int index, PdfFieldWidget newItem)
		{
			// The replaced widget is detached from the field and its dictionary leaves the kids
			// array.
			this.RemoveItem (index);
			this.InsertItem (index, newItem);
		}

		protected override void RemoveItem (int index)
		{
			PdfFieldWidget item = this.Items[index];

			// AttachStub runs on the owning field before the dictionary is taken out of its /Kids
			// array.
			item.Field.AttachStub ();
			item.Field = null;

			(this.field.FieldDictionary[PdfNames.Kids] as PdfCosArray).Remove (item.AnnotationDictionary);
			// Clearing /Parent and Field lets the widget be inserted into another field
			// afterwards.
			item.AnnotationDictionary[PdfNames.Parent] = null;
			if (item.Page != null)
			{
				// A widget removed from its field also leaves its page's annotation list.
				item.Page.Annotations.Remove (item);
			}

			base.RemoveItem (index);
		}

		protected override void ClearItems ()
		{
			// Removing from the end one item at a time sends every widget through RemoveItem's
			// unlinking; the base call then runs on an already empty list.
			while (this.Count > 0)
			{
				this.RemoveItem (this.Count - 1);
			}

			base.ClearItems ();
		}
	}
}
