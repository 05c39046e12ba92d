/*
 * Reads the named backup file through the global backup manager and returns the backup instruction
 * it yields. No maintenance-mode check or version check is made.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Backup;
using ServiceStack;

namespace cyravik.Services.Maintenance
{
    public class ReadBackupFileServiceService : dvMaintenanceSessionSecuredService
    {
        public object Post(ReadBackupFile request)
        {
            var result = new ReadBackupFileResponse();
            result.BackupInstruction = StaticObjects.GlobalBackupManager.BackupInstanceReadBackupFile(request.BackupFile);
            return result;
        }
    }
}
