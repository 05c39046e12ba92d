/*
 * Gives service extension plugins a way back into the server: a shared logger, the server culture,
 * API calls, document downloads and local file imports. API calls and document requests each have
 * two public forms: one takes a system reference and the other takes a caller's dtoUsersessions.
 * Both forms turn their input into a Usersessions and pass it to a private overload that runs the
 * request through a PluginApiGateway. The system-reference form builds an administrator session
 * for the registered system, while the dto form is mapped with AutoMapper and switched to the user
 * context. Either public form returns null when no session can be built.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Documents;
using NHibernate;
using System;
using System.Globalization;
using System.Net;


namespace cyravik.Services.Plugins.ServiceExtensionPlugin
{
    internal class ServiceExtensionPluginHost : IServiceExtensionPluginHost
    {

        /// <summary>
        /// Static, so every host instance writes through the same logger, which is also what Log
        /// returns.
        /// </summary>
        private static IServiceExtensionPluginLogger _log = new ServiceExtensionPluginLogger();
        public ServiceExtensionPluginHost()
        {

        }

        public IServiceExtensionPluginLogger Log
        {
            get
            {
                return _log;
            }
        }


        /// <summary>
        /// Builds a session that acts as the registered system itself. Its login name is SYSTEM,
        /// the system's import group serves as both user and group, both admin flags are set and
        /// the culture is en-GB. Returns null and logs a warning when the system is not found or
        /// its Systemstatus is 1 or 3.
        /// </summary>
        private Usersessions GetDummyUsersession(int systemReference)
        {

            Usersessions userSession = null;

            var unit = new UnitOfWork();
            
            UnitOfWorkHelpers.Run(unit, (ISession session) =>
            {
                var reg = session.Get<Registeredsystems>(systemReference);

                if (reg != null && reg.Systemstatus != 1 && reg.Systemstatus != 3)
                {
                    userSession = new Usersessions()
                    {
                        CurrentExecutionContext = ExecutionContext.DvImportContext,
                        //Client language will be set on request basis by ServiceExtensionPlugin
                        UiCulture =  "en-GB",
                        Systemreference = systemReference,
                        User = reg.Importgroup,
                        Userloginname = "SYSTEM",
                        Usergroup = reg.Importgroup,
                        Usergroupname = "SYSTEM",
                        IsImportAdmin = 1,
                        IsAdmin = 1,
                    };
                } else
                {
                    _log.WarnFormat("Trying to call RunApiMethod on non existent system {0}",systemReference);
                }
                

            }, System.Data.IsolationLevel.ReadUncommitted);

            return userSession;
        }

        /// <summary>
        /// Uses the language stored in the global database information. If building a CultureInfo
        /// from it throws for any reason, the current UI culture is kept and a warning is logged.
        /// </summary>
        public CultureInfo GetServerCulture()
        {

            CultureInfo cultureInfo = CultureInfo.CurrentUICulture;

            try
            {
                cultureInfo = new CultureInfo(StaticObjects.GlobalDatabaseManager.DatabaseInformation.Language);
            }
            catch
            {
                _log.WarnFormat("Could not determine serviceextension culture. Setting culture to CurrenUiCulture [{0}]", cultureInfo.EnglishName);
            }
            return cultureInfo;
        }

        public object RunApiMethod<TResponse>(object request, int systemReference)
        {
            var userSession = GetDummyUsersession(systemReference);

            if (userSession != null)
            {
                return RunApiMethod<TResponse>(request, userSession);
            }

            return null;
        }

        /// <summary>
        /// The mapped session's execution context and UI culture are overwritten, so whatever the
        /// caller's dto carried for them is not used.
        /// </summary>
        public object RunApiMethod<TResponse>(object request, dtoUsersessions userSession)
        {

            var session = StaticObjects.AutoMapperInstance.Map<dtoUsersessions, Usersessions>(userSession);

            if (session != null)
            {
                session.CurrentExecutionContext = ExecutionContext.UserContext;
                //Client language will be set on request basis by ServiceExtensionPlugin
                session.UiCulture = "en-GB";
                return RunApiMethod<TResponse>(request, session);
            }

            return null;
        }

        /// <summary>
        /// Any gateway failure is logged and then rethrown unchanged, so callers still see the
        /// original exception.
        /// </summary>
        private object RunApiMethod<TResponse>(object request, Usersessions userSession)
        {

            try
            {

                var gw = new PluginApiGateway(userSession);
                return gw.RunApiMethod<TResponse>(request, Guid.Empty);
            }
            catch (Exception ex)
            {
                _log.Error("ServiceExtensionPluginHost API error", ex);
                throw;

            }
        }

        public HttpWebResponse GetDocument(GetDocument request, int systemReference)
        {
            var userSession = GetDummyUsersession(systemReference);

            if (userSession != null)
            {

                return GetDocument(request, userSession);
            }

            return null;
        }

        /// <summary>
        /// Same mapping as the API path: the user context and a fixed en-GB culture replace the
        /// dto's values.
        /// </summary>
        public HttpWebResponse GetDocument(GetDocument request, dtoUsersessions userSession)
        {


            var session = StaticObjects.AutoMapperInstance.Map<dtoUsersessions, Usersessions>(userSession);

            if (session != null)
            {
                session.CurrentExecutionContext = ExecutionContext.UserContext;
                //Client language will be set on request basis by ServiceExtensionPlugin
                session.UiCulture = "en-GB";
            
                return GetDocument(request, session);
            }

            return null;
        }


        private HttpWebResponse GetDocument(GetDocument request, Usersessions userSession)
        {

            try
            {

                var gw = new PluginApiGateway(userSession);
                return gw.GetDocument(request);
            }
            catch (Exception ex)
            {
                _log.Error("ServiceExtensionPluginHost GetDocument API error", ex);
                throw;

            }

        }


        /// <summary>
        /// Delegates straight to a new FileUploadHandler; unlike the API and document paths, no
        /// user session is built or checked here.
        /// </summary>
        public void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid)
        {

            FileUploadHandler handler = new FileUploadHandler();
        
        
            handler.LocalFileUploadWithDocUploadGuid(fileName, docUploadGuid);

        }

    }
}
