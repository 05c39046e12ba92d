/*
 * Get forwards to Post, so both verbs return the same result: the Entry of every cron job that
 * CronJobManager.Instance currently holds, as a list in the response.
 */
using cyravik.Admin.Common;
using cyravik.Admin.Logic.CronJobs;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.Backup;
using Funq;
using ServiceStack;
using ServiceStack.VirtualPath;
using System.Linq;

namespace cyravik.Admin.Services.BackupServices
{
    public class GetCronJobsService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetCronJobs request)
        {
            return Post(request);
        }

        public object Post(GetCronJobs request)
        {
            GetCronJobsResponse retVal = new GetCronJobsResponse();

            retVal.ResultList = CronJobManager.Instance.GetCronJobs().Select(j => j.Entry).ToList();   

            return retVal;
        }
    }
}
