/*
 * Starts the batch deletion job for a caller who passes the batch-delete admin rights filter, and
 * returns an empty response at once without waiting for the job.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using log4net;
using System.Threading.Tasks;

namespace cyravik.Services.ObjectFunctions
{
    [NeedsBatchDeleteAdminRights]
    public class BatchDeletionAdmin_RunBatchDeleteService : dvBaseSessionSecuredService
    {

        public object Post(BatchDeletionAdmin_RunBatchDelete request)
        {
            BatchDeletionAdmin_RunBatchDeleteResponse response = new BatchDeletionAdmin_RunBatchDeleteResponse();
            // The job runs on a separate long-running task, so the response says nothing about its
            // outcome and exceptions thrown by the job do not reach this caller.
            Task.Factory.StartNew(() =>
            {
                BatchDeleteTask task = new BatchDeleteTask(ActiveUserSession, request.SkipFilesystemErrors);
                task.RunBatchDeleteJob();
            }, TaskCreationOptions.LongRunning);
            return response;
        }
    }
}
