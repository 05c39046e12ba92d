/*
 * XML parser options; XsltPreparation is null unless set.
 */
using cyravik.AutoProfiler.Logic.Settings;

namespace cyravik.AutoProfiler.Logic.DocContent.Xml
{
    public class XmlParserSettings : IDocContentParserSettings
    {
        public string XsltPreparation { get; set; }
    }
}
