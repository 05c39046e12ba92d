/*
 * Host object given to each operation plugin instance. It exposes the plugin's configuration, a
 * shared logger, API calls and document downloads that run under a user session, and a
 * document-upload event. Calls made by system reference build a SYSTEM session from the registered
 * system's import group with all admin flags set. Calls made with a DTO session map it to an
 * entity and reset its context and culture. Both forms end in private overloads that run the
 * request through PluginApiGateway and log and rethrow any error; if no session can be built or
 * mapped, the call returns null without running anything.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Plugins.OperationPlugin;
using cyravik.Contract.Plugins.OperationPlugin.OperationEvents;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using log4net;
using Newtonsoft.Json.Linq;
using ServiceStack;
using System;
using System.Net;

namespace cyravik.Services.Plugins.OperationPlugin
{
    internal class OperationPluginHost : IOperationPluginHost
    {
        Operationpluginconfiguration _cfg = null;

        protected ILog _log = LogManager.GetLogger("cyravik.Server");
        public OperationPluginHost(Operationpluginconfiguration cfg)
        {
            _cfg = cfg;
        }

        /// <summary>
        /// Static, so every host shares one plugin logger.
        /// </summary>
        private static IOperationPluginLogger _logger = new OperationPluginLogger();
        public IOperationPluginLogger Log { get { return _logger;} }

        /// <summary>
        /// Maps the stored entity again on every read, so each caller gets a new DTO.
        /// </summary>
        public dtoOperationpluginconfiguration OperationPluginConfiguration
        {
            get
            {
                return StaticObjects.AutoMapperInstance.Map<Operationpluginconfiguration, dtoOperationpluginconfiguration>(_cfg);
            }
        }

        /// <summary>
        /// Loads the registered system in its own unit of work and returns a session for it, or
        /// null when the system is missing, disabled or deactivated. The system's import group is
        /// used both as the user and as the user group.
        /// </summary>
        private Usersessions GetDummyUsersession(int systemReference)
        {
            Usersessions userSession = null;

            UnitOfWork uow = new UnitOfWork();
            UnitOfWorkHelpers.Run(uow, delegate (NHibernate.ISession session)
            {
                Registeredsystems regsys = session.Get<Registeredsystems>(systemReference);
                if (regsys != null && regsys.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && regsys.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                {
                    userSession = new Usersessions()
                    {
                        CurrentExecutionContext = cyravik.Data.Dal.ExecutionContext.DvImportContext,
                        UiCulture = "en-GB",
                        Systemreference = systemReference,
                        User = regsys.Importgroup,
                        Userloginname = "SYSTEM",
                        Usergroup = regsys.Importgroup,
                        Usergroupname = "SYSTEM",
                        IsImportAdmin = 1, /* dummy admin rights */
                        IsWorkflowAdmin = 1, /* dummy admin rights */
                        IsAdmin = 1, /* dummy admin rights */
                        IsConstraintsAdmin = 1, /* dummy admin rights */
                        IsRightsAdmin = 1,  /* dummy admin rights */
                    };
                }
                else
                {
                    _log.WarnFormat("Trying to call RunApiMethod on non existent system {0}", systemReference);
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            return userSession;
        }

        /// <summary>
        /// Returns null instead of throwing when no session could be built for the system.
        /// </summary>
        public object RunApiMethod<TResponse>(object request, int systemReference)
        {
            Usersessions userSession = GetDummyUsersession(systemReference);

            if (userSession != null)
            {
                return RunApiMethod<TResponse>(request, userSession);
            }
            else
            {
                return null;
            }
        }

        public object RunApiMethod<TResponse>(object request, dtoUsersessions userSession)
        {
            Usersessions ussess = StaticObjects.AutoMapperInstance.Map<dtoUsersessions, Usersessions>(userSession);
            if (ussess != null)
            {
                // The execution context is reset to its default value and the culture is forced to
                // en-GB, whatever the caller's session held.
                ussess.CurrentExecutionContext = default(cyravik.Data.Dal.ExecutionContext);
                ussess.UiCulture = "en-GB";
                return RunApiMethod<TResponse>(request, ussess);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gateway errors are logged and rethrown unchanged, so the plugin receives the original
        /// exception.
        /// </summary>
        private object RunApiMethod<TResponse>(object request, Usersessions userSession)
        {
            object result = null;
            try
            {
                PluginApiGateway pg = new PluginApiGateway(userSession);
                result = pg.RunApiMethod<TResponse>(request);
            } 
            catch (Exception ex)
            {
                _log.Error("ServiceExtensionPluginHost API error", ex);
                throw;
            }

            return result;
        }


        /// <summary>
        /// Handles the session the same way as RunApiMethod, but returns the gateway's HTTP
        /// response.
        /// </summary>
        public HttpWebResponse GetDocument(GetDocument request, int systemReference)
        {
            Usersessions userSession = GetDummyUsersession(systemReference);

            if (userSession != null)
            {
                return GetDocument(request, userSession);
            }
            else
            {
                return null;
            }
        }

        public HttpWebResponse GetDocument(GetDocument request, dtoUsersessions userSession)
        {
            Usersessions ussess = StaticObjects.AutoMapperInstance.Map<dtoUsersessions, Usersessions>(userSession);
            if (ussess != null)
            {
                ussess.CurrentExecutionContext = default(cyravik.Data.Dal.ExecutionContext);
                ussess.UiCulture = "en-GB";
                return GetDocument(request, ussess);
            }
            else
            {
                return null;
            }
        }

        private HttpWebResponse GetDocument(GetDocument request, Usersessions userSession)
        {
            HttpWebResponse result = null;
            try
            {
                PluginApiGateway pg = new PluginApiGateway(userSession);
                result = pg.GetDocument(request);
            }
            catch (Exception ex)
            {
                _log.Error("ServiceExtensionPluginHost GetDocument API error", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Plugins subscribe through their host and are notified by OnDocumentUploadFinished.
        /// </summary>
        public event DocumentUploadFinishedEventHandler DocumentUploadFinished;
        
        public void OnDocumentUploadFinished(dtoObjects dtoO, dtoVersions dtoV, bool isFirstVersion)
        {
            // Copying the event to a local variable means the null check and the call use the same
            // delegate, even if subscribers are added or removed in between.
            DocumentUploadFinishedEventHandler handler = DocumentUploadFinished;
            if (handler != null)
            {
                try
                {
                    // Handler exceptions are logged with the configuration's plugin name and
                    // swallowed. With several subscribers, one that throws stops the later ones
                    // from running.
                    handler(this, new DocumentUploadFinishedEventArgs(dtoO, dtoV, isFirstVersion));
                }
                catch (Exception ex)
                {
                    _log.Error(string.Format("Error running DocumentUploadFinished event for plugin {0}",_cfg.Operationpluginname), ex);
                }
            }
        }
    }
}
