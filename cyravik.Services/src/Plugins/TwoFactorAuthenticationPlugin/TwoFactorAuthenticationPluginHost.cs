/*
 * Lets a two-factor authentication plugin call server API methods, either with a system-level
 * session for a registered system or on behalf of a logged-in user. The system route builds a
 * session for the system's import group. The user route refreshes the stored session by its guid
 * and works on the result of CreateCopy. Both routes end in a private overload that runs the
 * request through a new PluginApiGateway, logging and rethrowing failures. All hosts share one
 * static logger that forwards to the server's log4net logger.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.UserManagement;
using log4net;
using NHibernate;
using ServiceStack;
using System;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin
{
   internal class TwoFactorAuthenticationPluginHost : ITwoFactorAuthenticationPluginHost
   {
      private Twofactorauthenticationpluginconfiguration _cfg;
      /// <summary>
      /// Because this field is static, every host instance shares one logger, and it carries no
      /// data from any one configuration.
      /// </summary>
      private static ITwoFactorAuthenticationPluginLogger _logger = new TwoFactorAuthenticationPluginLogger();

      protected ILog _log = LogManager.GetLogger("cyravik.Server");

      public TwoFactorAuthenticationPluginHost(Twofactorauthenticationpluginconfiguration cfg)
      {
         _cfg = cfg;
      }

      public ITwoFactorAuthenticationPluginLogger Log { get { return _logger; } }
      /// <summary>
      /// A new DTO is mapped from the stored entity on every read of this property.
      /// </summary>
      public dtoTwofactorauthenticationpluginconfiguration TwoFactorAuthenticationPluginConfiguration { get { return StaticObjects.AutoMapperInstance.Map<Twofactorauthenticationpluginconfiguration, dtoTwofactorauthenticationpluginconfiguration>(_cfg); } }

      /// <summary>
      /// Only a missing or disabled system is rejected here, so a deactivated system still gets a
      /// session. That session runs in the import context under the system's import group, with the
      /// import, workflow and general admin flags set.
      /// </summary>
      private Usersessions GetDummyUsersession(int systemReference)
      {
         Usersessions userSession = null;
         var uow = new UnitOfWork();
         UnitOfWorkHelpers.Run(uow, delegate (ISession session)
         {
            Registeredsystems sys = session.Get<Registeredsystems>(systemReference);
            if (sys != null && sys.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled)
            {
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

      public object RunApiMethod<TResponse>(object request, int systemReference)
      {
         var dummyUsersession = GetDummyUsersession(systemReference);
         if (dummyUsersession != null)
         {
            return RunApiMethod<TResponse>(request, dummyUsersession);
         }
         return null;
      }

      /// <summary>
      /// Only the DTO's Sessionguid is used. The session is refreshed through
      /// BusinessSessionManagement in its own unit of work, and the CreateCopy result is what gets
      /// changed below. A Sessionguid that is not a valid guid makes Guid.Parse throw.
      /// </summary>
      public object RunApiMethod<TResponse>(object request, dtoUsersessions userSession)
      {
         Usersessions tmpSession = null;

         // A null DTO skips the refresh, and the call then returns null without running the
         // request.
         if (userSession != null)
         {
            UnitOfWorkHelpers.Run(new UnitOfWork(), delegate (ISession _session)
            {
               BusinessSessionManagement sesman = new BusinessSessionManagement(_session);
               tmpSession = sesman.RefreshSession(Guid.Parse(userSession.Sessionguid)).CreateCopy();
            });
         }

         if (tmpSession != null)
         {
            tmpSession.CurrentExecutionContext = ExecutionContext.UserContext;
            // The culture is always set to en-GB here, whatever the stored session holds.
            tmpSession.UiCulture = "en-GB";
            return RunApiMethod<TResponse>(request, tmpSession);
         }

         return null;
      }

      /// <summary>
      /// This is the shared end of both routes, and a new gateway is built for each call. Any
      /// exception is logged and then rethrown with its stack trace intact.
      /// </summary>
      private object RunApiMethod<TResponse>(object request, Usersessions userSession)
      {
         try
         {
            var apigw = new PluginApiGateway(userSession);
            return apigw.RunApiMethod<TResponse>(request);
         }
         catch (Exception e)
         {
            _log.Error("TwoFactorAuthenticationPluginHost API error", e);
            throw;
         }
      }
   }

   /// <summary>
   /// Adapts the plugin logging interface to log4net. The Format variants build the message with
   /// string.Format first, so a format string with more placeholders than arguments throws
   /// FormatException.
   /// </summary>
   internal class TwoFactorAuthenticationPluginLogger : ITwoFactorAuthenticationPluginLogger
   {
      protected ILog _log = LogManager.GetLogger("cyravik.Server");

      public void Info(string message)
      {
         _log.Info(message);
      }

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

      /// <summary>
      /// The exception is passed separately, so it is logged with its stack trace and is not among
      /// the format arguments.
      /// </summary>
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
