using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using log4net;
using NHibernate;
using System;

namespace cyravik.Services.Plugins.LookupPlugin
{
   /// <summary>
   /// Host handed to lookup plugins: their configuration, a logger and API calls through
   /// PluginApiGateway under a synthetic system session or a refreshed copy of a user session.
   /// </summary>
   internal class LookupPluginHost : ILookupPluginHost
   {
      private Lookuppluginconfiguration _cfg;
      private ILookupPluginLogger _logger;

      protected ILog _log = LogManager.GetLogger("cyravik.Server");

      public LookupPluginHost(Lookuppluginconfiguration cfg)
      {
         _cfg = cfg;
         _logger = new LookupPluginLogger(_cfg);
      }

      public ILookupPluginLogger Log { get { return _logger; } }

      /// <summary>
      /// The configuration is mapped to a new dto on every access.
      /// </summary>
      public dtoLookuppluginconfiguration LookupPluginConfiguration { get { return StaticObjects.AutoMapperInstance.Map<Lookuppluginconfiguration, dtoLookuppluginconfiguration>(_cfg); } }

      /// <summary>
      /// Builds an in-memory SYSTEM session that acts as the system's import group with admin flags
      /// set. Returns null when the system does not exist or is disabled.
      /// </summary>
      private Usersessions GetDummyUsersession(int systemReference)
      {
         Usersessions userSession = null;
         UnitOfWorkHelpers.Run(new UnitOfWork(), delegate (ISession session)
         {
            Registeredsystems sys = session.Get<Registeredsystems>(systemReference);
            // A disabled system is treated like a missing one: no session, only a warning.
            if (sys != null && sys.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled)
            {
               // The session acts as the system's import group for both user and group, in import
               // context with the admin flags set.
               userSession = new Usersessions()
               {
                  CurrentExecutionContext = ExecutionContext.DvImportContext,
                  UiCulture = "en-GB",
                  Systemreference = systemReference,
                  User = sys.Importgroup,
                  Userloginname = "SYSTEM",
                  Usergroup = sys.Importgroup,
                  Usergroupname = "SYSTEM",
                  IsImportAdmin = 1,
                  IsWorkflowAdmin = 1,
                  IsAdmin = 1
               };
            }
            else
            {
               _log.WarnFormat("Trying to call RunApiMethod on non existent system {0}", systemReference);
            }
         });
         return userSession;
      }

      /// <summary>
      /// Returns null without calling the API when no session could be built.
      /// </summary>
      public object RunApiMethod<TResponse>(object request, int systemReference)
      {
         var dummyUsersession = GetDummyUsersession(systemReference);
         if (dummyUsersession != null)
         {
            return RunApiMethod<TResponse>(request, dummyUsersession);
         }
         return null;
      }

      public object RunApiMethod<TResponse>(object request, dtoUsersessions userSession)
      {
         // A null session gives null. Otherwise the mapped session always runs in user context,
         // with en-GB when no culture is given.
         Usersessions tmpSession = userSession != null ? StaticObjects.AutoMapperInstance.Map<Usersessions>(userSession) : null;
         if (tmpSession != null)
         {
            tmpSession.CurrentExecutionContext = ExecutionContext.UserContext;
            tmpSession.UiCulture = userSession.UiCulture ?? "en-GB";
            return RunApiMethod<TResponse>(request, tmpSession);
         }
         return null;
      }

      private object RunApiMethod<TResponse>(object request, Usersessions userSession)
      {
         try
         {
            var apigw = new PluginApiGateway(userSession);
            return apigw.RunApiMethod<TResponse>(request);
         }
         catch (Exception e)
         {
            // Errors are logged here and rethrown to the plugin.
            _log.Error("LookupPluginHost API error", e);
            throw;
         }
      }
   }

   internal class LookupPluginLogger : PluginConfigurationLogger, ILookupPluginLogger
   {
      public LookupPluginLogger(Lookuppluginconfiguration config)
         : base(config.Systemreference, config.Lookuppluginname, config.Configurationid)
      {
      }
   }
}
