/*
 * Gives operation plugins a logger through IOperationPluginLogger while sending every call to the
 * log4net logger named "cyravik.Server". Each method maps to the log4net call of the same level,
 * and the exception, if any, is passed through unchanged.
 */
using cyravik.Contract.Plugins.OperationPlugin;
using log4net;

namespace cyravik.Services.Plugins.OperationPlugin
{
    /// <summary>
    /// Adapter that gives operation plugins the server log without a direct log4net dependency;
    /// every call goes to the single "cyravik.Server" logger.
    /// </summary>
    internal class OperationPluginLogger : IOperationPluginLogger
    {
        /// <summary>
        /// log4net gives back the same logger for the same name, so every instance of this adapter
        /// writes to one shared logger and its configured appenders.
        /// </summary>
        protected ILog _log = LogManager.GetLogger("cyravik.Server");

        public void Info(string message)
        {
            _log.Info(message);
        }

        public void InfoFormat(string message, params object[] args)
        {
            // The message is formatted here, before log4net checks whether the level is enabled.
            // For example, InfoFormat("{0} of {1}", 3, 5) logs "3 of 5". A placeholder index with
            // no matching argument makes string.Format throw a FormatException.
            _log.Info(string.Format(message, args));
        }

        public void Error(string message)
        {
            _log.Error(message);
        }

        public void Error(string message, System.Exception ex)
        {
            _log.Error(message, ex);
        }

        public void ErrorFormat(string message, params object[] args)
        {
            _log.Error(string.Format(message, args));
        }

        public void ErrorFormat(string message, System.Exception ex, params object[] args)
        {
            // Only the message is formatted with args. The exception goes to log4net as its own
            // argument, so it is logged as an exception and never used as a format argument.
            _log.Error(string.Format(message, args), ex);
        }

        public void Warn(string message)
        {
            _log.Warn(message);
        }

        public void Warn(string message, System.Exception ex)
        {
            _log.Warn(message, ex);
        }

        public void WarnFormat(string message, params object[] args)
        {
            _log.Warn(string.Format(message, args));
        }

        public void WarnFormat(string message, System.Exception ex, params object[] args)
        {
            _log.Warn(string.Format(message, args), ex);
        }

        public void Debug(string message)
        {
            _log.Debug(message);
        }

        public void Debug(string message, System.Exception ex)
        {
            _log.Debug(message, ex);
        }

        public void DebugFormat(string message, params object[] args)
        {
            _log.Debug(string.Format(message, args));
        }

        public void DebugFormat(string message, System.Exception ex, params object[] args)
        {
            _log.Debug(string.Format(message, args), ex);
        }
    }
}
