/*
 * Version increment styles: the first four are 0 to 3, then IncrementMajor jumps to 10, followed
 * by 11, 12 and 13.
 */
namespace cyravik.Contract.Common
{
	public enum dvVersionIncrementStyle
	{
		NoVersionIncrement,
		STRING,
		NUMERIC,
		LETTER_IN_BRACKETS,
		IncrementMajor = 10,
		IncrementMinor,
		IncrementRevision,
		SpecifyVersionNumber
	}
}
