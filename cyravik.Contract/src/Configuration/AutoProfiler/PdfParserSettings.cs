/*
 * Settings for a PDF parser: whether to run OCR, mark the document as PDF/A, or render pages to
 * images, plus an XSLT text used for preparation.
 */
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class PdfParserSettings : IDocContentParserSettings
	{
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool RunOcr { get; set; }

		/// <summary>
		/// Being nullable, it has null as a third state beside true and false, and null is its
		/// default.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool? MarkDocAsPdfA { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool RenderPdfPagesToImage { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.XML)]
		public string XsltPreparation { get; set; }
	}
}
