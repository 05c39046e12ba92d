using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
	// Summary:
	//     Represents structure element attribute.
	//
	// Remarks:
	//     PDF_1.7_Reference Adobe® Portable Document Format Version 1.7, (Table 325)
	public class PdfStructureElementAttribute
	{
		private PdfCosDictionary cosDictionary;

		// Summary:
		//     Initializes a new instance of the Mivoza.Pdf.LogicalStructure.PdfStructureElementAttribute
		//     class.
		public PdfStructureElementAttribute()
		{
			// A new attribute starts with an empty dictionary. Subclasses add their owner key in
			// their own constructors.
			cosDictionary = new PdfCosDictionaryContainer();
		}

		internal PdfStructureElementAttribute(PdfCosDictionary element)
		{
			// Wraps the given dictionary rather than a copy, so edits write straight into the
			// loaded document.
			cosDictionary = element;
		}

		// Summary:
		//     Gets Cos dictionary object that represents the attribute.
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return cosDictionary;
			}
		}
	}
}
