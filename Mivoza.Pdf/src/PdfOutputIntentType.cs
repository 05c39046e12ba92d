using System;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Output intent subtype (/S); the member names are the PDF names.
	/// </summary>
	public enum PdfOutputIntentType
	{
		GTS_PDFA1,
		GTS_PDFX,
		ISO_PDFE1
	}
}
