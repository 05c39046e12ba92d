/*
 * Encodings that CsvParserSettings.FileEncoding can hold; an unset value is Default, which is 0.
 */
namespace cyravik.AutoProfiler.Logic.DocContent.Csv
{
    public enum CsvFileEncoding
    {
        Default,
        ASCII,
        UTF8,
        Win1252
    }
}
