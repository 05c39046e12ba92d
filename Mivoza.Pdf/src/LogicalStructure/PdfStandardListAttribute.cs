namespace Mivoza.Pdf.LogicalStructure
{
	// Summary:
	//     Represents LST structure element attributes.
	public class PdfStandardListAttribute : PdfStructureElementAttribute
	{
		// Summary:
		//     Initializes a new instance of the Mivoza.Pdf.LogicalStructure.PdfStandardListAttribute
		//     class.
		public PdfStandardListAttribute()
		{
			// The owner key marks this attribute object as belonging to the List owner, so readers
			// apply its keys as list attributes.
			base.CosDictionary[Core.PdfNames.O] = Core.PdfNames.List;
		}

		// Summary:
		//     Gets or sets bullets or numbers associated with list items.
		public PdfStandardListNumbering ListNumbering
		{
			get
			{
				string keyValueAsString = base.CosDictionary.GetKeyValueAsString(Core.PdfNames.ListNumbering, "");
				// An absent or empty entry yields an empty string here, which maps to None rather
				// than failing.
				return NetStandard.PdfSyntaxHelper.ParseEnumName(keyValueAsString, PdfStandardListNumbering.None);
			}
			set
			{
				// The enum member name is written verbatim as a PDF name, so renaming an enum
				// member changes the written value.
				base.CosDictionary[Core.PdfNames.ListNumbering] = new Core.Cos.PdfCosName("/" + value.ToString());
			}
		}

		//
		// Summary:
		//     Gets or sets boolean value, specifying whether the current list has been continued
		//     from an earlier list that was interrupted by other content.
		public bool IsContinuedList
		{
			get
			{
				return base.CosDictionary.GetKeyValueAsBool(Core.PdfNames.ContinuedList, false);
			}
			set
			{
				base.CosDictionary[Core.PdfNames.ContinuedList] = new Core.Cos.PdfCosBoolean(value);
			}
		}

		//
		// Summary:
		//     Gets or sets an unique ID of the list from which the current list is continued.
		public string ContinuedFrom
		{
			get
			{
				return base.CosDictionary.GetKeyValueAsString(Core.PdfNames.ContinuedFrom, null);
			}
			set
			{
				// Assigning null removes the key instead of storing an empty string.
				base.CosDictionary[Core.PdfNames.ContinuedFrom] = ((value == null) ? null : new Core.Cos.PdfCosString(value));
			}
		}
	}
}
