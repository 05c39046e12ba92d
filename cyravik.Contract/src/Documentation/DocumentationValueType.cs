namespace cyravik.Contract.Documentation
{
	/// <summary>
	/// Text is 0, the value type of an unset entry; String is another name for it.
	/// </summary>
	public enum DocumentationValueType
	{
		Text,
		XML,
		HTML,
		Image,
		SQLString,
		File,
		Base64,
		ConnectionString,
		Xelement,
		String = Text
	}
}
