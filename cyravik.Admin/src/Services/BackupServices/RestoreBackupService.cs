/*
 * Builds a RestoreInstance from the posted backup and the active user session, starts it and
 * returns an empty response once Start returns. No BackupManager operation-state check is made
 * here.
 */
using Funq;
using ServiceStack;
using ServiceStack.VirtualPath;
using cyravik.Admin.Common;
using cyravik.Admin.Logic.Backup;
using cyravik.AdminContract.Operations.Backup;

namespace cyravik.Admin.Services.BackupServices
{
    public class RestoreBackupService : dvAdminBaseSessionSecuredService
    {
        public object Post(RestoreBackup request)
        {
            RestoreBackupResponse retVal = new RestoreBackupResponse();

            RestoreInstance restoreInstance = BackupManager.Instance.GenerateRestoreInstance(request.Backup, ActiveUserSession);
            restoreInstance.Start();

            return retVal;
        }
    }
}
