using System;

namespace cyravik.Services
{
    /// <summary>
    /// Static access to the log4net logger named after <typeparamref name="T"/>, for classes that
    /// log through a "using x = LogWrapper&lt;T&gt;" alias.
    /// </summary>
    public static class LogWrapper<T>
    {
        /// <summary>
        /// Static fields exist once per closed generic type, so each T gets its own logger, created
        /// on first use.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(T));

        /// <summary>
        /// Every call goes straight to log4net, which applies the level checks.
        /// </summary>
        public static void Debug(object message) => _log.Debug(message);
        public static void Debug(object message, Exception exception) => _log.Debug(message, exception);
        public static void DebugFormat(string format, params object[] args) => _log.DebugFormat(format, args);
        public static void Info(object message) => _log.Info(message);
        public static void Info(object message, Exception exception) => _log.Info(message, exception);
        public static void InfoFormat(string format, params object[] args) => _log.InfoFormat(format, args);
        public static void Warn(object message) => _log.Warn(message);
        public static void Warn(object message, Exception exception) => _log.Warn(message, exception);
        public static void WarnFormat(string format, params object[] args) => _log.WarnFormat(format, args);
        public static void Error(object message) => _log.Error(message);
        public static void Error(object message, Exception exception) => _log.Error(message, exception);
        public static void ErrorFormat(string format, params object[] args) => _log.ErrorFormat(format, args);
    }
}
