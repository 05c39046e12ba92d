/*
 * Implements the script logger interface as one-line pass-throughs to a single log4net logger,
 * grouped by level, with Format variants building the message first.
 */
using log4net;
using System;

namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// Forwards script log calls to log4net under the "cyravik.Server.Database" logger, so script
    /// output can be filtered apart from the rest of the server log.
    /// </summary>
    internal class DatabaseUpdateScriptLogger : IDatabaseUpdateScriptLogger
    {

        /// <summary>
        /// One logger per instance; DatabaseUpdateScriptHost holds a single instance statically, so
        /// all scripts share it.
        /// </summary>
        protected ILog _log = LogManager.GetLogger("cyravik.Server.Database");

        #region Info
        public void Info(string message)
        {
            _log.Info(message);
        }

        /// <summary>
        /// The message is built with string.Format before log4net checks the level, so it is
        /// formatted even when Info is off. A placeholder with no matching argument, such as {1}
        /// with only one argument, throws FormatException.
        /// </summary>
        public void InfoFormat(string message, params object[] args)
        {
            _log.Info(string.Format(message, args));
        }
        #endregion

        #region Error
        public void Error(string message)
        {
            _log.Error(message);
        }

        /// <summary>
        /// The exception is passed to log4net separately, so its stack trace is logged alongside
        /// the message.
        /// </summary>
        public void Error(string message, Exception ex)
        {
            _log.Error(message, ex);
        }

        public void ErrorFormat(string message, params object[] args)
        {
            _log.Error(string.Format(message, args));
        }

        /// <summary>
        /// The exception is not a format argument; args fill only the placeholders, and ex is
        /// attached afterwards.
        /// </summary>
        public void ErrorFormat(string message, Exception ex, params object[] args)
        {
            _log.Error(string.Format(message, args), ex);
        }
        #endregion

        #region Warnings
        public void Warn(string message)
        {
            _log.Warn(message);
        }

        public void Warn(string message, Exception ex)
        {
            _log.Warn(message, ex);
        }

        /// <summary>
        /// Same formatting rule as InfoFormat: string.Format runs first, even when Warn is
        /// disabled.
        /// </summary>
        public void WarnFormat(string message, params object[] args)
        {
            _log.Warn(string.Format(message, args));
        }

        public void WarnFormat(string message, Exception ex, params object[] args)
        {
            _log.Warn(string.Format(message, args), ex);
        }
        #endregion

        #region Debug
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
        #endregion
    }
}
