using System.Collections.Generic;

namespace cyravik.AutoProfiler
{
	/// <summary>
	/// AutoProfiler dispatcher plug-in, loaded from the Dispatchers folder and chosen by assembly
	/// name in the profile template. It turns a processed document into import content.
	/// </summary>
	public interface IDispatcher
	{
		DispatcherResult GetDispatcherResult(string sourceFilename, string destinationFilename, Dictionary<string, string> dictFields);

		void SetDispatcherParameter(string dispatcherParameter);
	}

	/// <summary>
	/// What the AutoProfiler does with the document after the dispatcher ran.
	/// </summary>
	public enum DispatcherAction
	{
		ProcessValue,
		Merge,
		Ignore,
		Delete,
		Backup
	}

	/// <summary>
	/// The import XML produced by a dispatcher together with the action to take.
	/// </summary>
	public class DispatcherResult
	{
		public DispatcherResult(DispatcherAction action) : this(null, action)
		{
		}

		public DispatcherResult(string xmlSnippet, DispatcherAction action)
		{
			XmlSnippet = xmlSnippet;
			Action = action;
		}

		public string XmlSnippet { get; set; }

		public DispatcherAction Action { get; set; }
	}
}
