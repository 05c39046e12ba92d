using log4net;
using System;

namespace cyravik.Services.Plugins
{
   /// <summary>
   /// The logger a plug-in host hands its plug-in: every line is prefixed with the system, plugin
   /// name and configuration id, e.g. "System:3 | MyPlugin[7] | msg".
   /// </summary>
   internal abstract class PluginConfigurationLogger
   {
      protected ILog _log = LogManager.GetLogger("cyravik.Server");
      private string LoggingHead { get; set; }

      protected PluginConfigurationLogger(int systemreference, string pluginName, int configurationid)
      {
         // Built once in the constructor, so later changes to the configuration are not reflected
         // in the prefix.
         LoggingHead = "System:" + systemreference.ToString() + " | " + pluginName + "[" + configurationid.ToString() + "] | ";
      }

      public void Info(string message)
      {
         _log.Info(LoggingHead + message);
      }

      public void InfoFormat(string message, params object[] args)
      {
         // The prefix becomes part of the format string, so braces in the plugin name would break
         // string.Format.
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
