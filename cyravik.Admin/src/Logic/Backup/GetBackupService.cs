/*
 * Two ServiceStack services whose GET and POST give the same result. One looks up a backup by Guid
 * in BackupManager, and the other reads backup information from the file path given in the
 * request.
 */
using System;
using ServiceStack;

namespace cyravik.Admin.Logic.Backup
{
     public class GetBackupService : cyravik.Admin.Common.dvAdminBaseSessionSecuredService
    {
        /// <summary>
        /// GET forwards to Post, so both verbs share one implementation and one response type.
        /// </summary>
        public object Get(cyravik.AdminContract.Operations.Backup.GetBackup request) { return this.Post(request); }
        public object Post(cyravik.AdminContract.Operations.Backup.GetBackup request)
        {
            var response = new cyravik.AdminContract.Operations.Backup.GetBackupResponse();
            response.Backup = BackupManager.Instance.GetBackup(request.Guid);
            return response;
        }
    }
    public class GetBackupFileService : cyravik.Admin.Common.dvAdminBaseSessionSecuredService
    {
        public object Get(cyravik.AdminContract.Operations.Backup.GetBackupFile request) { return this.Post(request); }
        public object Post(cyravik.AdminContract.Operations.Backup.GetBackupFile request)
        {
            var response = new cyravik.AdminContract.Operations.Backup.GetBackupFileResponse();

           response.Backup = BackupManager.Instance.BackupInstanceReadBackupInformation(request.PathToBackupFile);
            return response;
        }
    }
}
