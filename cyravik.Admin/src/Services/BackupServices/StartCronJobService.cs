/*
 * Asks CronJobManager.Instance to start the cron job with the requested guid and returns the Entry
 * of the job that call returns.
 */
using cyravik.Admin.Common;
using cyravik.Admin.Logic.CronJobs;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.Backup;

namespace cyravik.Admin.Services.BackupServices
{
    public class StartCronJobService : dvAdminBaseSessionSecuredService
    {
        public object Post(StartCronJob request)
        {
            StartCronJobResponse retVal = new StartCronJobResponse();

            retVal.StartedCronJob = CronJobManager.Instance.StartCronJob(request.CronJobGuid).Entry;

            return retVal;
        }
    }
}
