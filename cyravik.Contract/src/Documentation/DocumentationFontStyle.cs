/*
 * Documentation font styles, not marked Flags; Bold is 0, so an unset style reads as Bold.
 */
namespace cyravik.Contract.Documentation
{
	public enum DocumentationFontStyle
	{
		Bold,
		Underline,
		Italic
	}
}
