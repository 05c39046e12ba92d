namespace cyravik.Contract.Configuration.AutoProfiler
{
	/// <summary>
	/// Settings of the document content parser chosen by AutoProfilerSettings.DocContentParser.
	/// </summary>
	public interface IDocContentParserSettings
	{
	}
}
