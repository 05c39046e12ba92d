namespace cyravik.Contract.Documentation
{
	/// <summary>
	/// Text is 0, the value type of an unset entry.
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
		String,
		Xelement
	}
}
