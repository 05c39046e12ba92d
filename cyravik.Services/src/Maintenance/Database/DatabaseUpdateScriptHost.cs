/*
 * Gives a running update script a shared logger and private helpers that call plugin API methods
 * under a chosen user session. The RunApiMethod overloads form a chain. A bare request uses system
 * 1. A system reference becomes a built maintenance session. A contract session is mapped to a
 * data session. Every path ends at PluginApiGateway. When the system is missing, disabled or
 * deactivated, or the mapping yields null, the result is null and no API call is made.
 */
using log4net;
using NHibernate;
using System;
using System.Threading;
using System.Linq.Dynamic.Core;
using cyravik.AdminContract;
using cyravik.AdminContract.Dto;
using cyravik.Contract.Dto;
using cyravik.Services.Plugins;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using AutoMapper;
using cyravik.Contract;
using cyravik.Services.Helper;

namespace cyravik.Services.Maintenance.Database
{
    public class DatabaseUpdateScriptHost : IDatabaseUpdateScriptHost
    {
        /// <summary>
        /// Static, so every host instance writes through the same logger object.
        /// </summary>
        private static IDatabaseUpdateScriptLogger _log = new DatabaseUpdateScriptLogger();

        public DatabaseUpdateScriptHost()
        {
        }

        public IDatabaseUpdateScriptLogger Log { get { return _log; } }

        /// <summary>
        /// Reads the registered system in a read-uncommitted unit of work and builds an in-memory
        /// session that is never saved. It has admin and import-admin flags set and uses the
        /// system's import group as both user and group. If the system is absent or its status is
        /// Disabled or Deactivated, it logs a warning and returns null.
        /// </summary>
        private cyravik.Data.Dal.Usersessions GetDummyUsersession(int systemReference)
        {
            cyravik.Data.Dal.Usersessions userSession = null;

            var uow = new UnitOfWork();
            UnitOfWorkHelpers.Run(uow, (session) =>
            {
                var system = session.Get<Registeredsystems>(systemReference);
                if (system != null && system.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && system.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                {
                    userSession = new cyravik.Data.Dal.Usersessions()
                    {
                        CurrentExecutionContext = Data.Dal.ExecutionContext.DvImportContext,
                        UiCulture = "en-GB",
                        Systemreference = systemReference,
                        User = system.Importgroup,
                        Userloginname = "MAINTENANCE",
                        Usergroup = system.Importgroup,
                        Usergroupname = "SYSTEM",
                        IsImportAdmin = 1,
                        IsAdmin = 1
                    };
                }
                else
                {
                    _log.WarnFormat("Trying to call RunApiMethod on non existent system {0}", systemReference);
                    userSession = null;
                }
            }, System.Data.IsolationLevel.ReadUncommitted);
            return userSession;
        }

        /// <summary>
        /// Example: reference 5 yields the maintenance session for system 5. A null session
        /// short-circuits to a null result without reaching the gateway.
        /// </summary>
        private object RunApiMethod<TResponse>(object request, int systemReference)
        {
            var userSession = GetDummyUsersession(systemReference);

            if (userSession != null)
            {
                return RunApiMethod<TResponse>(request, userSession);
            }

            return null;
        }

        /// <summary>
        /// Maps the contract DTO to a data session with the shared AutoMapper instance. It then
        /// switches the execution context to UserContext, unlike the DvImportContext used by the
        /// maintenance session.
        /// </summary>
        private object RunApiMethod<TResponse>(object request, cyravik.Contract.Dto.dtoUsersessions userSession)
        {
            var mapper = StaticObjects.AutoMapperInstance;

            var mappedUsersession = mapper.Map<cyravik.Contract.Dto.dtoUsersessions, cyravik.Data.Dal.Usersessions>(userSession);
            if (mappedUsersession != null)
            {
                mappedUsersession.CurrentExecutionContext = Data.Dal.ExecutionContext.UserContext;
                mappedUsersession.UiCulture = "en-GB";   // force english for printing card output

                return RunApiMethod<TResponse>(request, mappedUsersession);
            }

            return null;
        }

        /// <summary>
        /// Final step of every overload: a gateway exception is logged and rethrown with its
        /// original stack, so callers still see it.
        /// </summary>
        private object RunApiMethod<TResponse>(object request, cyravik.Data.Dal.Usersessions userSession)
        {
            try
            {
                var apiGateway = new PluginApiGateway(userSession);
                return apiGateway.RunApiMethod<TResponse>(request);
            }
            catch (System.Exception e)
            {
                _log.Error("DatabaseUpdateScriptHost API error", e);
                throw;
            }
        }

        /// <summary>
        /// With no system reference given, system 1 is used.
        /// </summary>
        private object RunApiMethod<TResponse>(object request)
        {
            return RunApiMethod<TResponse>(request, 1);
        }
    }
}
