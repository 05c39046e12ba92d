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
         // The logger is built once and writes under the configuration's system reference, module
         // name and configuration id.
         _logger = new AuthenticationModuleLogger(_cfg);
      }

      public IAuthenticationModuleLogger Log { get { return _logger; } }

      /// <summary>
      /// The values below are read from the configuration on each access.
      /// </summary>
      public int AuthenticationModuleConfigurationId { get { return _cfg.Configurationid; } }

      public int Systemreference { get { return _cfg.Systemreference; } }

      public string Authenticationmodulename { get { return _cfg.Authenticationmodulename; } }

      public string Authenticationmoduleclass { get { return _cfg.Authenticationmoduleclass; } }
   }

   internal class AuthenticationModuleLogger : PluginConfigurationLogger, IAuthenticationModuleLogger
   {
      public AuthenticationModuleLogger(Authenticationmoduleconfiguration config)
         : base(config.Systemreference, config.Authenticationmodulename, config.Configurationid)
      {
      }
   }
}
