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
    public class SetIndexDirectoryService : dvMaintenanceSessionSecuredService
    {
        public object Post(SetIndexDirectory request)
        {
            var dbManager = StaticObjects.GlobalDatabaseManager;
            var dbInfo = dbManager.DatabaseInformation;
            var response = new SetIndexDirectoryResponse();

            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode)
            {
                if (dbInfo.Version >= new ProductVersion(2, 0, 0, 0))
                {
                    // Exceptions from SetIndexDirectory are not caught here and reach the caller
                    // unchanged.
                    dbManager.SetIndexDirectory(request.IndexDirectory);
                }
                else
                {
                    var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                        "SetIndexDirectory", "SetIndexDirectory_WrongVersionOperationModeException");
                    throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
                }
            }
            else
            {
                var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                    "SetIndexDirectory", "SetIndexDirectory_WrongMaintenanceOperationModeException");
                throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
            }
            return response;
        }
    }
}
