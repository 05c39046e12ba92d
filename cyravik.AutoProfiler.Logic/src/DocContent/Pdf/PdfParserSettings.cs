/*
 * PDF parser options; RunOcr is false unless set.
 */
using cyravik.AutoProfiler.Logic.Settings;

namespace cyravik.AutoProfiler.Logic.DocContent.Pdf
{
    public class PdfParserSettings : IDocContentParserSettings
    {
        public bool RunOcr { get; set; }
    }
}
