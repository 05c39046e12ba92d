using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	// Summary:
	//     Represents PrintField structure element attributes.
	public class PdfStandardPrintFieldAttribute : PdfStructureElementAttribute
	{
		// Summary:
		//     Initializes a new instance of the Mivoza.Pdf.LogicalStructure.PdfStandardPrintFieldAttribute
		//     class.
		public PdfStandardPrintFieldAttribute()
		{
			CosDictionary[Mivoza.Pdf.Core.PdfNames.O] = Mivoza.Pdf.Core.PdfNames.PrintField;
		}

		// Summary:
		//     Gets or sets an alternate description of a structure element and its children.
		public string Description
		{
			get
			{
				return CosDictionary.GetKeyValueAsString(Core.PdfNames.Desc, "");
			}
			set
			{
				// A null value removes the key, so the getter then falls back to an empty string.
				CosDictionary[Core.PdfNames.Desc] = ((value == null) ? null : new PdfCosString(value));
			}
		}

		// Summary:
		//     Gets or sets the role of a form field.
		public PdfStandardPrintFieldRole Role
		{
			get
			{
				PdfStandardPrintFieldRole result = PdfStandardPrintFieldRole.NotSet;
				string keyValueAsString = CosDictionary.GetKeyValueAsString(Core.PdfNames.Role, "");
				// Each role maps to a fixed lowercase name, and the getter and setter must use the
				// same spellings; any unknown or missing value reads back as NotSet.
				if (!(keyValueAsString == "/rb"))
				{
					if (keyValueAsString == "/cb")
					{
						return PdfStandardPrintFieldRole.Checkbox;
					}
					if (keyValueAsString == "/pb")
					{
						return PdfStandardPrintFieldRole.Pushbutton;
					}
					if (keyValueAsString == "/tv")
					{
						return PdfStandardPrintFieldRole.Textbox;
					}
					if (keyValueAsString == "/lb")
					{
						return PdfStandardPrintFieldRole.Listbox;
					}
					return result;
				}
				return PdfStandardPrintFieldRole.Radiobutton;
			}
			set
			{
				// NotSet and any unlisted value leave text null, which removes the Role key.
				string text = null;
				switch (value)
				{
					case PdfStandardPrintFieldRole.Radiobutton:
						text = "/rb";
						break;
					case PdfStandardPrintFieldRole.Checkbox:
						text = "/cb";
						break;
					case PdfStandardPrintFieldRole.Pushbutton:
						text = "/pb";
						break;
					case PdfStandardPrintFieldRole.Textbox:
						text = "/tv";
						break;
					case PdfStandardPrintFieldRole.Listbox:
						text = "/lb";
						break;
				}
				CosDictionary[Core.PdfNames.Role] = ((text == null) ? null : new PdfCosName(text));
			}
		}

		// Summary:
		//     Gets or sets a value indicating that a checkbox or radio button is in checked
		//     or neutral state.
		public PdfStandardPrintFieldChecked Checked
		{
			get
			{
				PdfStandardPrintFieldChecked result = PdfStandardPrintFieldChecked.Off;
				string keyValueAsString = CosDictionary.GetKeyValueAsString(Core.PdfNames.Checked, "");
				// A missing key and any unrecognized name both read back as Off, the same as an
				// explicit off.
				if (!(keyValueAsString == "/off"))
				{
					switch (keyValueAsString)
					{
						case "/on":
							return PdfStandardPrintFieldChecked.On;
						case "/neutral":
							return PdfStandardPrintFieldChecked.Neutral;
						default:
							return result;
					}
				}
				return PdfStandardPrintFieldChecked.Off;
			}
			set
			{
				// The name is the lowercased enum member name, so On is written as the name "on",
				// which the getter compares against.
				CosDictionary[Core.PdfNames.Checked] = new PdfCosName("/" + value.ToString().ToLower());
			}
		}
	}
}
