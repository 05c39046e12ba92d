/*
 * Settings for an XML parser, holding only an XSLT text for preparation, documented as XML.
 */
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class XmlParserSettings : IDocContentParserSettings
	{
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.XML)]
		public string XsltPreparation { get; set; }
	}
}
