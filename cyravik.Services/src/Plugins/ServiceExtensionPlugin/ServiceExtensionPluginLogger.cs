/*
 * Adapts the plugin logging interface to log4net. The plain overloads pass the message through
 * unchanged. Each Format overload first runs string.Format on the message and arguments and then
 * logs the result, passing any exception along as log4net's exception argument. Because formatting
 * happens before the log4net call, it runs even when that log level is disabled. A placeholder
 * index beyond the supplied arguments throws FormatException.
 */
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using System;

namespace cyravik.Services.Plugins.ServiceExtensionPlugin
{
    /// <summary>
    /// Sends extension logs to the shared "cyravik.Server" log4net logger.
    /// </summary>
    internal class ServiceExtensionPluginLogger : IServiceExtensionPluginLogger
    {
        /// <summary>
        /// A per-instance field, but log4net returns the same logger for the same name, so all
        /// instances share its configuration and appenders.
        /// </summary>
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        public void Info(string message)
        {
            _log.Info(message);
        }

        /// <summary>
        /// Example: InfoFormat("Loaded {0} of {1}", 3, 5) logs "Loaded 3 of 5" at Info level.
        /// </summary>
        public void InfoFormat(string message, params object[] args)
        {
            _log.Info(string.Format(message, args));
        }

        public void Error(string message)
        {
            _log.Error(message);
        }

        public void Error(string message, Exception ex)
        {
            _log.Error(message, ex);
        }

        public void ErrorFormat(string message, params object[] args)
        {
            _log.Error(string.Format(message, args));
        }

        public void ErrorFormat(string message, Exception ex, params object[] args)
        {
            _log.Error(string.Format(message, args), ex);
        }

        public void Warn(string message)
        {
            _log.Warn(message);
        }

        public void Warn(string message, Exception ex)
        {
            _log.Warn(message, ex);
        }

        public void WarnFormat(string message, params object[] args)
        {
            _log.Warn(string.Format(message, args));
        }

        public void WarnFormat(string message, Exception ex, params object[] args)
        {
            _log.Warn(string.Format(message, args), ex);
        }

        public void Debug(string message)
        {
            _log.Debug(message);
        }

        public void Debug(string message, Exception ex)
        {
            _log.Debug(message, ex);
        }

        public void DebugFormat(string message, params object[] args)
        {
            _log.Debug(string.Format(message, args));
        }

        public void DebugFormat(string message, Exception ex, params object[] args)
        {
            _log.Debug(string.Format(message, args), ex);
        }
    }
}
