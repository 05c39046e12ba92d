using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	// Summary:
	//     Represents TD, TH structure element attributes.
	public class PdfStandardTableAttribute : PdfStructureElementAttribute
	{
		private PdfStringCollection headers;

		// Summary:
		//     Initializes a new instance of the Mivoza.Pdf.LogicalStructure.PdfStandardTableAttribute
		//     class.
		public PdfStandardTableAttribute()
		{
			CosDictionary[Mivoza.Pdf.Core.PdfNames.O] = Mivoza.Pdf.Core.PdfNames.Table;
			// The Headers array is placed in the dictionary at construction, so items added later
			// through Headers are expected to appear in the written dictionary without reassigning
			// it.
			headers = new PdfStringCollection();
			CosDictionary[Mivoza.Pdf.Core.PdfNames.Headers] = headers.DisconnectSelection;
		}

		//
		// Summary:
		//     Gets or sets the number of rows spanned by the cell.
		public int RowSpan
		{
			get
			{
				// Reads 0 when the key is missing.
				return CosDictionary.GetKeyValueAsInt(Mivoza.Pdf.Core.PdfNames.RowSpan, 0);
			}
			set
			{
				// Zero or negative spans remove the key, so a value of 0 and an absent key both
				// read back as 0.
				CosDictionary[Core.PdfNames.RowSpan] = ((value <= 0) ? null : new PdfCosNumber(value));
			}
		}

		//
		// Summary:
		//     Gets or sets the number of columns spanned by the cell.
		public int ColSpan
		{
			get
			{
				return CosDictionary.GetKeyValueAsInt(Mivoza.Pdf.Core.PdfNames.ColSpan, 0);
			}
			set
			{
				// Same rule as RowSpan: values of 0 or less drop the key.
				CosDictionary[Core.PdfNames.ColSpan] = ((value <= 0) ? null : new PdfCosNumber(value));
			}
		}

		//
		// Summary:
		//     Gets a collection of strings, each providing the ID of a TH structure element;
		//     the data represented by such an element may apply to the current cell. The collection
		//     shall not contain any IDs of structure elements that 1. specify TD or TH elements
		//     and 2. have the same value for the Scope attribute; if they do, Scope should
		//     be associated with those structure elements rather than using the Headers attribute.
		public PdfStringCollection Headers
		{
			get
			{
				return headers;
			}
		}

		//
		// Summary:
		//     Gets or sets a value specifying whether a TH cell serves as a heading for a single
		//     row, a single column, or multiple rows or columns.
		public PdfStandardTableScope Scope
		{
			get
			{
				string keyValueAsString = CosDictionary.GetKeyValueAsString(Core.PdfNames.Scope, "");
				// A missing or unrecognized scope reads back as Both.
				return NetStandard.PdfSyntaxHelper.ParseEnumName(keyValueAsString, PdfStandardTableScope.Both);
			}
			set
			{
				// The enum member name is written as the PDF name, so it must match the spelling
				// the getter parses.
				CosDictionary[Core.PdfNames.Scope] = new PdfCosName("/" + value.ToString());
			}
		}

		//
		// Summary:
		//     Gets or sets the abbreviated form of cell’s content.
		public string Short
		{
			get
			{
				return CosDictionary.GetKeyValueAsString(Core.PdfNames.Short, "");
			}
			set
			{
				CosDictionary[Core.PdfNames.Short] = ((value == null) ? null : new PdfCosString(value));
			}
		}
	}
}
