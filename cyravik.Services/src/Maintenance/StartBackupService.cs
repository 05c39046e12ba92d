/*
 * Builds a backup from the request's instruction through the global backup manager and starts it.
 * Unlike restore, this makes no maintenance-mode check.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Database;
using ServiceStack;

namespace cyravik.Services.Maintenance
{
    public class StartBackupService : dvMaintenanceSessionSecuredService
    {
        public object Post(StartBackup request)
        {
            var dbManager = StaticObjects.GlobalDatabaseManager;
            var dbInfo = dbManager.DatabaseInformation;
            var response = new StartBackupResponse();

            var backup = StaticObjects.GlobalBackupManager.GenerateBackupInstance(request.BackupInstruction);
            // The response carries no result; the backup manager's state is what
            // GetBackupInformationService later reports.
            backup.Start();
            return response;
        }
    }
}
