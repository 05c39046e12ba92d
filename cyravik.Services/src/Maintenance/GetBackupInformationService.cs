/*
 * Reports the global backup manager's current operation state to a maintenance session. GET is
 * routed through Post, so both verbs return the same response.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Backup;
using ServiceStack;

namespace cyravik.Services.Maintenance
{
    public class GetBackupInformationService : dvMaintenanceSessionSecuredService
    {
        public object Get(GetBackupInformation request)
        {
            return Post(request);
        }

        public object Post(GetBackupInformation request)
        {
            var result = new GetBackupInformationResponse();
            result.BackupManagerState = StaticObjects.GlobalBackupManager.OperationState;
            return result;
        }
    }
}
