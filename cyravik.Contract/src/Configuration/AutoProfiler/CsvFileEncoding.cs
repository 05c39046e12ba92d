/*
 * Encodings for CSV files; Default is 0, the value when none is chosen.
 */
namespace cyravik.Contract.Configuration.AutoProfiler
{
	public enum CsvFileEncoding
	{
		Default,
		ASCII,
		UTF8,
		Win1252
	}
}
