using System;

namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Base class of the formatters that prepare and check a document for a PDF standard while
	/// it is saved.
	/// </summary>
	public abstract class PdfStandardFormatter
	{
		/// <summary>
		/// Checks the document against the standard; throws when it does not conform.
		/// </summary>
		internal abstract void JoinProcess(PdfFixedDocument document, bool verifyTrueTypeFonts);

		/// <summary>
		/// Writes the standard's identification (for example into the XMP metadata).
		/// </summary>
		internal abstract void NavigateMemory(PdfFixedDocument document);
	}
}
