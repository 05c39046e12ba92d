/*
 * Holds one XML-typed string, XsltPreparation, as the XRechnung parser's settings under
 * IDocContentParserSettings.
 */
using System;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
    public class XRechnungParserSettings : IDocContentParserSettings
    {
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.XML)]
        public string XsltPreparation { get; set; } 
    }
}
