/*
 * Word parser options; both extraction flags are false unless set.
 */
using cyravik.AutoProfiler.Logic.Settings;

namespace cyravik.AutoProfiler.Logic.DocContent.Word
{
    public class WordParserSettings : IDocContentParserSettings
    {
        public bool ExtractFulltext { get; set; }
        public bool ExtractMetadata { get; set; }
    }
}
