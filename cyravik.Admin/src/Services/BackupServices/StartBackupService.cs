using Funq;
using ServiceStack;
using ServiceStack.VirtualPath;
using cyravik.Admin.Common;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Logic.Backup;
using cyravik.AdminContract.Operations.Backup;

namespace cyravik.Admin.Services.BackupServices
{
    public class StartBackupService : dvAdminBaseSessionSecuredService
    {
        public object Post(StartBackup request)
        {
            StartBackupResponse retVal = new StartBackupResponse();

            // Only one backup can run at a time. While the manager is not Ready, a request is
            // rejected with a BackupException instead of being queued.
            if(BackupManager.Instance.OperationState == Contract.Common.BackupManagerOperationState.Ready)
            {
                BackupInstance backupInstance = BackupManager.Instance.GenerateBackupInstance(request.Backup);
                // Start returns at once, so the response is sent before the backup finishes.
                backupInstance.Start();
            }
            else
            {
                throw new BackupException(base.Culture, $"{nameof(StartBackupService)}", MessagesResources.BackupException_BackupManagerNotReady);
            }

            return retVal;
        }
    }
}
