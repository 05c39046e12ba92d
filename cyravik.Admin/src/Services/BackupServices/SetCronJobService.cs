/*
 * Wraps the posted cron job in a new dvCronJob, passes it to CronJobManager.Instance.SetCronJob
 * and returns the Entry of the job that call returns.
 */
using cyravik.Admin.Common;
using cyravik.Admin.Logic.CronJobs;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.Backup;

namespace cyravik.Admin.Services.BackupServices
{
    public class SetCronJobService : dvAdminBaseSessionSecuredService
    {
        public object Post(SetCronJob request)
        {
            SetCronJobResponse retVal = new SetCronJobResponse();

            retVal.AddedCronJob = CronJobManager.Instance.SetCronJob(new dvCronJob(request.CronJob)).Entry;

            return retVal;
        }
    }
}
