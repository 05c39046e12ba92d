/*
 * Settings for a Word document parser: two switches for extracting full text and metadata, both
 * false by default.
 */
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class WordParserSettings : IDocContentParserSettings
	{
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool ExtractFulltext { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool ExtractMetadata { get; set; }
	}
}
