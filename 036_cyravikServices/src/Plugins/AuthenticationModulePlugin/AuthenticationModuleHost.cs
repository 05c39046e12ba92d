using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Data.Dal;
using log4net;
using System;

namespace cyravik.Services.Plugins.AuthenticationModulePlugin
{
   /// <summary>
   /// Host handed to authentication modules: the configuration they run under and a logger.
   /// </summary>
   internal class AuthenticationModuleHost : IAuthenticationModuleHost
   {
      private Authenticationmoduleconfiguration _cfg;
      private IAuthenticationModuleLogger _logger;

      public AuthenticationModuleHost(Authenticationmoduleconfiguration cfg)
      {
         _cfg = cfg;
         _logger = new AuthenticationModuleLogger(_cfg);
      }

      public IAuthenticationModuleLogger Log { get { return _logger; } }

      public int AuthenticationModuleConfigurationId { get { return _cfg.Configurationid; } }

      public int Systemreference { get { return _cfg.Systemreference; } }

      public string Authenticationmodulename { get { return _cfg.Authenticationmodulename; } }

      public string Authenticationmoduleclass { get { return _cfg.Authenticationmoduleclass; } }
   }

   /// <summary>
   /// Every line is prefixed with the system, module name and configuration id, e.g. "System:3 |
   /// Name[7] | msg".
   /// </summary>
   internal class AuthenticationModuleLogger : IAuthenticationModuleLogger
   {
      protected ILog _log = LogManager.GetLogger("cyravik.Server");
      private Authenticationmoduleconfiguration _cfg = null;
      private string LoggingHead { get; set; }

      public AuthenticationModuleLogger(Authenticationmoduleconfiguration config)
      {
         _cfg = config;
         LoggingHead = "System:" + _cfg.Systemreference.ToString() + " | " + _cfg.Authenticationmodulename + "[" + _cfg.Configurationid.ToString() + "] | ";
      }

      public void Info(string message)
      {
         _log.Info(LoggingHead + message);
      }

      public void InfoFormat(string message, params object[] args)
      {
         _log.Info(string.Format(LoggingHead + message, args));
      }

      public void Error(string message)
      {
         _log.Error(LoggingHead + message);
      }

      public void Error(string message, Exception ex)
      {
         _log.Error(LoggingHead + message, ex);
      }

      public void ErrorFormat(string message, params object[] args)
      {
         _log.Error(string.Format(LoggingHead + message, args));
      }

      public void ErrorFormat(string message, Exception ex, params object[] args)
      {
         _log.Error(string.Format(LoggingHead + message, args), ex);
      }

      public void Warn(string message)
      {
         _log.Warn(LoggingHead + message);
      }

      public void Warn(string message, Exception ex)
      {
         _log.Warn(LoggingHead + message, ex);
      }

      public void WarnFormat(string message, params object[] args)
      {
         _log.Warn(string.Format(LoggingHead + message, args));
      }

      public void WarnFormat(string message, Exception ex, params object[] args)
      {
         _log.Warn(string.Format(LoggingHead + message, args), ex);
      }

      public void Debug(string message)
      {
         _log.Debug(LoggingHead + message);
      }

      public void Debug(string message, Exception ex)
      {
         _log.Debug(LoggingHead + message, ex);
      }

      public void DebugFormat(string message, params object[] args)
      {
         _log.Debug(string.Format(LoggingHead + message, args));
      }

      public void DebugFormat(string message, Exception ex, params object[] args)
      {
         _log.Debug(string.Format(LoggingHead + message, args), ex);
      }
   }
}
