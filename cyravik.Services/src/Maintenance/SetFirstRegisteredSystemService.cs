/*
 * Registers the first system, with its file store, import store and name, through the global
 * database manager. The call is allowed only when the server started in maintenance mode and the
 * database version is at least 2.0.0.0. Each refusal throws InvalidOperationException with a
 * message localized to the maintenance session's UI culture and chosen by a key that names the
 * reason.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Database;
using ServiceStack;
using System;

namespace cyravik.Services.Maintenance
{
    public class SetFirstRegisteredSystemService : dvMaintenanceSessionSecuredService
    {
        public object Post(SetFirstRegisteredSystem request)
        {
            var dbManager = StaticObjects.GlobalDatabaseManager;
            var dbInfo = dbManager.DatabaseInformation;
            var response = new SetFirstRegisteredSystemResponse();

            // The checks run mode first, then version, so a server outside maintenance mode
            // reports the mode error even when the version is also too old.
            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode)
            {
                if (dbInfo.Version >= new ProductVersion(2, 0, 0, 0))
                {
                    try
                    {
                        dbManager.SetFirstRegisteredSystem(request.FileStoreAddress, request.ImportStoreAddress, request.Systemname);
                        return response;
                    }
                    catch (Exception ex)
                    {
                        // Whatever the cause of the failure, the client receives
                        // InvalidSystemReferenceException with the localized message instead of
                        // the original exception.
                        var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                                                                       "SetFirstRegisteredSystem", "SetFirstRegisteredSystem_InvalidSystemReferenceException");
                        throw new InvalidSystemReferenceException("", serverMessage);
                    }
                }
                else
                {
                    var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                        "SetFirstRegisteredSystem", "SetFirstRegisteredSystem_WrongVersionOperationModeException");
                    throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
                }
            }
            else
            {
                var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                    "SetFirstRegisteredSystem", "SetFirstRegisteredSystem_WrongMaintenanceOperationModeException");
                throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
            }
        }
    }
}
