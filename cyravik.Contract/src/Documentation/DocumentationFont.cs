/*
 * Documentation fonts; Helvetica is 0, the default value.
 */
namespace cyravik.Contract.Documentation
{
	public enum DocumentationFont
	{
		Helvetica,
		Courier,
		Bold,
		Standard
	}
}
