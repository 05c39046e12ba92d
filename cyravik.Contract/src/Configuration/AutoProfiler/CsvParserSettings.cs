/*
 * Holds the CSV parser's options: the row where data begins, the delimiter and quote characters,
 * whether the first line holds headers, and the file encoding. DelimiterChar and QuoteChar are
 * strings rather than char, so nothing in the type limits them to one character.
 */
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class CsvParserSettings : IDocContentParserSettings
	{
		/// <summary>
		/// An unset DataStartsAtRow is 0.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int DataStartsAtRow { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string DelimiterChar { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string QuoteChar { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool FirstLineContainsHeaders { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public CsvFileEncoding FileEncoding { get; set; }
	}
}
