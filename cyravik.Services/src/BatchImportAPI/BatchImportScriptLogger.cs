/*
 * Wraps a log4net logger for import scripts and forwards each call at the same level. Error calls
 * also increment ErrorCount and Warn calls increment WarnCount on the import result; Info and
 * Debug calls only log.
 */
using log4net;
using cyravik.Contract.Interfaces;

namespace cyravik.Services.BatchImportAPI
{
	/// <summary>
	/// dvImport Script (Python, CS) related logger that counts errors and warnings
	/// </summary>
	public class BatchImportScriptLogger : IBatchImportScriptLogger
	{
		private dvImportProcessResult _result;
		private ILog _log = null;

		public BatchImportScriptLogger(ILog log4netLogger, ref dvImportProcessResult result)
		{
			// Counts accumulate on the result the caller passed in.
			_result = result;
			_log = log4netLogger;
		}

		public void Info(string message)
		{
			_log.Info(message);
		}

		public void InfoFormat(string message, params object[] args)
		{
			_log.InfoFormat(message, args);
		}

		public void Error(string message)
		{
			_log.Error(message);
			_result.ErrorCount++;
		}

		public void ErrorFormat(string message, params object[] args)
		{
			_log.ErrorFormat(message, args);
			// The count rises by one per call, however many arguments are formatted.
			_result.ErrorCount++;
		}

		public void Warn(string message)
		{
			_log.Warn(message);
			_result.WarnCount++;
		}

		public void WarnFormat(string message, params object[] args)
		{
			_log.WarnFormat(message, args);
			_result.WarnCount++;
		}

		public void Debug(string message)
		{
			_log.Debug(message);
		}

		public void DebugFormat(string message, params object[] args)
		{
			_log.DebugFormat(message, args);
		}
	}
}
