namespace cyravik.Contract.Plugins.WorkflowActionPlugin
{
	/// <summary>
	/// Logger for workflow actions; Format overloads take format arguments after the message.
	/// </summary>
	public interface IWorkflowActionLogger
	{
		void Info(string message);

		void InfoFormat(string message, params object[] args);

		void Error(string message);

		void ErrorFormat(string message, params object[] args);

		void Warn(string message);

		void WarnFormat(string message, params object[] args);

		void Debug(string message);

		void DebugFormat(string message, params object[] args);

		/// <summary>
		/// Debug and DebugFormat write only while this is set.
		/// </summary>
		bool DebugLogEnabled { get; set; }
	}
}
