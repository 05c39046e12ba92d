/*
 * Asks CronJobManager.Instance to remove the cron job with the requested guid and returns the
 * Entry of the job that call returns.
 */
using cyravik.Admin.Common;
using cyravik.Admin.Logic.CronJobs;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.Backup;

namespace cyravik.Admin.Services.BackupServices
{
    public class RemoveCronJobService : dvAdminBaseSessionSecuredService
    {
        public object Post(RemoveCronJob request)
        {
            RemoveCronJobResponse retVal = new RemoveCronJobResponse();
            
            retVal.RemovedCronJob = CronJobManager.Instance.RemoveCronJob(request.CronJobGuid).Entry;

            return retVal;
        }
    }
}
