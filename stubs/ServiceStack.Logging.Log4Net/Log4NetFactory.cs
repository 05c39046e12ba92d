// Stand-in for ServiceStack.Logging.Log4Net: Log4NetFactory/Log4NetLogger hand ServiceStack's ILog calls to log4net.
using System;

namespace ServiceStack.Logging.Log4Net
{
    public class Log4NetFactory : ILogFactory
    {
        public Log4NetFactory()
            : this(false)
        {
        }

        /// <summary>With <paramref name="configureLog4Net"/> log4net reads its settings from the application's config file.</summary>
        public Log4NetFactory(bool configureLog4Net)
        {
            if (configureLog4Net)
                log4net.Config.XmlConfigurator.Configure();
        }

        public ILog GetLogger(Type type) => new Log4NetLogger(log4net.LogManager.GetLogger(type));

        public ILog GetLogger(string typeName) => new Log4NetLogger(log4net.LogManager.GetLogger(System.Reflection.Assembly.GetCallingAssembly(), typeName));
    }

    public class Log4NetLogger : ILog
    {
        private readonly log4net.ILog _log;

        public Log4NetLogger(log4net.ILog log)
        {
            _log = log;
        }

        public bool IsDebugEnabled => _log.IsDebugEnabled;
        public void Debug(object message) => _log.Debug(message);
        public void Debug(object message, Exception exception) => _log.Debug(message, exception);
        public void DebugFormat(string format, params object[] args) => _log.DebugFormat(format, args);
        public void Info(object message) => _log.Info(message);
        public void Info(object message, Exception exception) => _log.Info(message, exception);
        public void InfoFormat(string format, params object[] args) => _log.InfoFormat(format, args);
        public void Warn(object message) => _log.Warn(message);
        public void Warn(object message, Exception exception) => _log.Warn(message, exception);
        public void WarnFormat(string format, params object[] args) => _log.WarnFormat(format, args);
        public void Error(object message) => _log.Error(message);
        public void Error(object message, Exception exception) => _log.Error(message, exception);
        public void ErrorFormat(string format, params object[] args) => _log.ErrorFormat(format, args);
        public void Fatal(object message) => _log.Fatal(message);
        public void Fatal(object message, Exception exception) => _log.Fatal(message, exception);
        public void FatalFormat(string format, params object[] args) => _log.FatalFormat(format, args);
    }
}
