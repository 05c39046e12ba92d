/*
 * Content kinds for documentation entries; Enumeration, not Empty (which is 2), is 0 and therefore
 * the default value.
 */
namespace cyravik.Contract.Documentation
{
	public enum DocumentationContentType
	{
		Enumeration,
		Table,
		Empty,
		TableList,
		Indicator,
		Paragraph,
		Heading,
		List,
		Hidden,
		HeadAndValue,
		KeyValue,
		Value,
		TableHead,
		TableColumn,
		TextList,
		TextListHead,
		Fixed,
		Head,
		Header
	}
}
