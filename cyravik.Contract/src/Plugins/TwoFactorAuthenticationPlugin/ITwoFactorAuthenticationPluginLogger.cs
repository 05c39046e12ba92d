using System;

namespace cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin
{
	/// <summary>
	/// Logger for two-factor authentication plugins; Format overloads take format arguments after the message,
	/// optionally after an exception.
	/// </summary>
	public interface ITwoFactorAuthenticationPluginLogger
	{
		void Info(string message);

		void InfoFormat(string message, params object[] args);

		void Error(string message);

		void Error(string message, Exception ex);

		void ErrorFormat(string message, params object[] args);

		void ErrorFormat(string message, Exception ex, params object[] args);

		void Warn(string message);

		void Warn(string message, Exception ex);

		void WarnFormat(string message, params object[] args);

		void WarnFormat(string message, Exception ex, params object[] args);

		void Debug(string message);

		void Debug(string message, Exception ex);

		void DebugFormat(string message, params object[] args);

		void DebugFormat(string message, Exception ex, params object[] args);
	}
}
