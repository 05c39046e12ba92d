/*
 * Text encodings that a CSV lookup file can be read with.
 */
namespace cyravik.Services.Plugins.LookupPlugin.CSV
{
    public enum CsvFileEncoding
    {
        Default,
        ASCII,
        UTF8,
        Win1252
    }
}
