using System;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Page layout used when the document is opened (catalog /PageLayout); the member names are the PDF names.
	/// </summary>
	public enum PdfPageLayout
	{
		SinglePage,
		OneColumn,
		TwoColumnLeft,
		TwoColumnRight,
		TwoPageLeft,
		TwoPageRight
	}
}
