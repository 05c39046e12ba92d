namespace cyravik.Contract.Plugins.ClientPlugin
{
	/// <summary>
	/// Logger for client plugins; Format overloads take format arguments after the message.
	/// </summary>
	public interface IClientPluginLogger
	{
		void Info(string message);

		void InfoFormat(string message, params object[] args);

		void Error(string message);

		void ErrorFormat(string message, params object[] args);

		void Warn(string message);

		void WarnFormat(string message, params object[] args);

		void Debug(string message);

		void DebugFormat(string message, params object[] args);
	}
}
