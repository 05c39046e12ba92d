using System;
using cyravik.Contract.Plugins.ClientPlugin;

namespace cyravik.Client.Plugins
{
    /// <summary>
    /// Logger handed to one client plugin; every message goes to the shared
    /// "cyravik.Client.Plugin" log4net logger, prefixed with the plugin name so entries from
    /// different plugins can be told apart.
    /// </summary>
    public class ClientPluginLogger : IClientPluginLogger
    {
        private string _pluginName = string.Empty;
        
        /// <summary>
        /// The logger instance
        /// </summary>
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Client.Plugin");

        public ClientPluginLogger(string pluginName)
        {
            _pluginName = pluginName;
        }

        /// <summary>
        /// Writes a debug message to the client logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void Debug(string message)
        {
            // Example: plugin "Scan" logging "ready" writes "Scan : ready".
            _log.Debug(string.Format("{0} : {1}", this._pluginName, message));
        }

        /// <summary>
        /// Writes a debug message to the client logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        /// <param name="args">String format arguments</param>
        public void DebugFormat(string message, params object[] args)
        {
            // The prefix is added before formatting, so the plugin's placeholders keep their
            // indexes; braces inside the plugin name would be read as format items by DebugFormat.
            _log.DebugFormat(string.Format("{0} : {1}", this._pluginName, message), args);
        }

        /// <summary>
        /// Writes an error message to the client logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void Error(string message)
        {

            _log.Error(string.Format("{0} : {1}", this._pluginName, message));
        }

        /// <summary>
        /// Writes an error message to the client logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        /// <param name="args">String format arguments</param>
        public void ErrorFormat(string message, params object[] args)
        {
            // Same rule as DebugFormat: prefix first, then the args fill the plugin's own
            // placeholders.
            _log.ErrorFormat(string.Format("{0} : {1}", this._pluginName, message), args);
        }

        /// <summary>
        /// Writes an info message to the client logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void Info(string message)
        {

            _log.Info(string.Format("{0} : {1}", this._pluginName, message));
        }

        /// <summary>
        /// Writes an info message to the client logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        /// <param name="args">String format arguments</param>
        public void InfoFormat(string message, params object[] args)
        {
            _log.InfoFormat(string.Format("{0} : {1}", this._pluginName, message), args);
        }

        /// <summary>
        /// Writes a warn message to the client logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void Warn(string message)
        {
            _log.Warn(string.Format("{0} : {1}", this._pluginName, message));
        }

        /// <summary>
        /// Writes a warn message to the client logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        /// <param name="args">String format arguments</param>
        public void WarnFormat(string message, params object[] args)
        {
            _log.WarnFormat(string.Format("{0} : {1}", this._pluginName, message), args);
        }
    }
}
