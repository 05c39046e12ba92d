/*
 * CSV parser options. FileEncoding falls back to CsvFileEncoding.Default and DelimiterChar to null
 * when they are not set.
 */
using cyravik.AutoProfiler.Logic.Settings;

namespace cyravik.AutoProfiler.Logic.DocContent.Csv
{
    public class CsvParserSettings : IDocContentParserSettings
    {
        public int DataStartsAtRow { get; set; }
        public string DelimiterChar { get; set; }
        public string QuoteChar { get; set; }
        public bool FirstLineContainsHeaders { get; set; }
        public CsvFileEncoding FileEncoding { get; set; }
    }
}
