/*
 * Passes the request's index repository path to the global database manager's TransferIndex after
 * checking the mode and the database. A wrong mode and a wrong database raise
 * InvalidOperationException with different message keys, each localized to the maintenance
 * session's UI culture.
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
    /// <summary>
    /// Transfers an existing index into the database's index directory. This requires maintenance
    /// mode and a cyravik database of at least version 2.0.0.0.
    /// </summary>
    public class TransferOldIndexService : dvMaintenanceSessionSecuredService
    {
        public object Post(TransferOldIndex request)
        {
            var dbManager = StaticObjects.GlobalDatabaseManager;
            var dbInfo = dbManager.DatabaseInformation;
            var response = new TransferOldIndexResponse();

            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode)
            {
                // Unlike SetIndexDirectory, this also requires Iscyravikdatabase, so a database
                // that fails that flag gets the version message whatever its version.
                if (dbInfo.Iscyravikdatabase && dbInfo.Version >= new ProductVersion(2, 0, 0, 0))
                {
                    // Exceptions from TransferIndex propagate unchanged, and the empty response is
                    // returned only after the call completes.
                    dbManager.TransferIndex(request.IndexRepositoryPath);
                }
                else
                {
                    var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                        "TransferOldIndex", "TransferOldIndex_WrongWrongDatabaseVersionException");
                    throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
                }
            }
            else
            {
                var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                    "TransferOldIndex", "TransferOldIndex_WrongMaintenanceOperationModeException");
                throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
            }
            return response;
        }
    }
}
