/*
 * Lets a cloud service gateway plugin call server API methods, fetch documents and import local
 * files under server sessions. Each API or document call either builds a system-level session from
 * a registered system's reference or maps a session DTO supplied by the caller. Both routes end in
 * a private overload that runs the request through a new PluginApiGateway, logging and rethrowing
 * any failure. The plugin's configuration entity is held for the host's lifetime and feeds both
 * the logger and the configuration DTO exposed to the plugin.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Documents;
using log4net;
using NHibernate;
using System;
using System.Net;

namespace cyravik.Services.Plugins.LookupPlugin
{
   internal class CloudServiceGatewayPluginHost : ICloudServiceGatewayPluginHost
   {
      private Cloudservicegatewaypluginconfiguration _cfg;
      private ICloudServiceGatewayPluginLogger _logger;

      protected ILog _log = LogManager.GetLogger("cyravik.Server");

      public CloudServiceGatewayPluginHost(Cloudservicegatewaypluginconfiguration cfg)
      {
         _cfg = cfg;
         // The logger is built once from the configuration, which passes its system reference,
         // plugin name and configuration id to the base logger.
         _logger = new CloudServiceGatewayPluginLogger(_cfg);
      }

      public ICloudServiceGatewayPluginLogger Log { get { return _logger; } }
      /// <summary>
      /// A new DTO is mapped from the stored entity on every read of this property.
      /// </summary>
      public dtoCloudservicegatewaypluginconfiguration CloudServiceGatewayPluginConfiguration { get { return StaticObjects.AutoMapperInstance.Map<Cloudservicegatewaypluginconfiguration, dtoCloudservicegatewaypluginconfiguration>(_cfg); } }

      /// <summary>
      /// Builds a session for the system's import group in the import execution context, with the
      /// admin flags listed set to 1, inside its own unit of work. It returns null after a warning
      /// when the system does not exist or is disabled or deactivated.
      /// </summary>
      private Usersessions GetDummyUsersession(int systemReference)
      {
         Usersessions userSession = null;
         var uow = new UnitOfWork();
         UnitOfWorkHelpers.Run(uow, delegate (ISession session)
         {
            Registeredsystems sys = session.Get<Registeredsystems>(systemReference);
            if (sys != null && sys.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && sys.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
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
                  IsAdmin = 1,
                  IsRightsAdmin = 1,
                  IsConstraintsAdmin = 1,
                  IsWorkflowRolesAdmin = 1,
                  IsBatchDeletionAdmin = 1
               };
            }
            else
            {
               _log.WarnFormat("Trying to call RunApiMethod with CloudServiceGatewayPluginHost on non existent system {0}", systemReference);
            }
         });
         return userSession;
      }

      /// <summary>
      /// System route: when no session can be built, the request is not run and null is returned.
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

      /// <summary>
      /// Caller route: the DTO is mapped to an entity session and switched to the user execution
      /// context, and a null UiCulture falls back to en-GB. If the mapping yields null, the call
      /// returns null.
      /// </summary>
      public object RunApiMethod<TResponse>(object request, dtoUsersessions userSession)
      {
         Usersessions tmpSession = StaticObjects.AutoMapperInstance.Map<Usersessions>(userSession);
         if (tmpSession != null)
         {
            tmpSession.CurrentExecutionContext = ExecutionContext.UserContext;
            tmpSession.UiCulture = userSession.UiCulture ?? "en-GB";
            return RunApiMethod<TResponse>(request, tmpSession);
         }
         return null;
      }

      /// <summary>
      /// This is the shared end of both RunApiMethod routes, and a new gateway is created for each
      /// call. The bare throw rethrows after logging and keeps the original stack trace.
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
            _log.Error("CloudServiceGatewayPluginHost API error", e);
            throw;
         }
      }

      public HttpWebResponse GetDocument(GetDocument request, int systemReference)
      {
         var dummyUsersession = GetDummyUsersession(systemReference);
         if (dummyUsersession != null)
         {
            return GetDocument(request, dummyUsersession);
         }
         return null;
      }

      public HttpWebResponse GetDocument(GetDocument request, dtoUsersessions userSession)
      {
         Usersessions tmpSession = StaticObjects.AutoMapperInstance.Map<Usersessions>(userSession);
         if (tmpSession != null)
         {
            tmpSession.CurrentExecutionContext = ExecutionContext.UserContext;
            // Unlike RunApiMethod, document requests ignore the caller's culture and always use
            // en-GB.
            tmpSession.UiCulture = "en-GB";
            return GetDocument(request, tmpSession);
         }
         return null;
      }

      private HttpWebResponse GetDocument(GetDocument request, Usersessions userSession)
      {
         try
         {
            var apigw = new PluginApiGateway(userSession);
            return apigw.GetDocument(request);
         }
         catch (Exception e)
         {
            _log.Error("CloudServiceGatewayPluginHost GetDocument API error", e);
            throw;
         }
      }

      /// <summary>
      /// Imports a file from the server's local file system under an existing document upload guid.
      /// No session is built for this call.
      /// </summary>
      public void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid)
      {
         FileUploadHandler fh = new FileUploadHandler();
         fh.LocalFileUploadWithDocUploadGuid(fileName, docUploadGuid);
      }
   }

   /// <summary>
   /// Adds no behaviour of its own and only selects the three configuration values given to the
   /// shared base logger.
   /// </summary>
   internal class CloudServiceGatewayPluginLogger : PluginConfigurationLogger, ICloudServiceGatewayPluginLogger
   {
      public CloudServiceGatewayPluginLogger(Cloudservicegatewaypluginconfiguration config)
         : base(config.Systemreference, config.Cloudservicegatewaypluginname, config.Configurationid)
      {
      }
   }
}
