/*
 * Builds the admin statistics response. Post fills one response object inside a single RunBusiness
 * call. It mixes database counts from business.Statistics, license limits from LicenseChecker and
 * session management, and static values read from the background tasks and the upload handler. The
 * filled object is returned once RunBusiness has finished.
 */
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using cyravik.Services.Documents;
using cyravik.Services.Helper;
using cyravik.Services.Licensing;
using cyravik.Services.RequestFilters;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;

namespace cyravik.Services.Configuration
{
    [NeedsAdminRights]
    public class Admin_GetStatisticsService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Forwards to Post, so GET and POST give the same response for the same request.
        /// </summary>
        public object Get(Admin_GetStatistics request)
        {
            return Post(request);
        }

        /// <summary>
        /// Admin only. All counts are read in one unit of work, but the queue counts, write locks
        /// and task runtimes are in-memory values and are not filtered by system.
        /// </summary>
        public object Post(Admin_GetStatistics request)
        {

            // The lambda below captures this object and fills its fields, and it is returned after
            // RunBusiness comes back.
            var response = new Admin_GetStatisticsResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (session, business) =>
                {
                    // The object and security maintenance queues share one query and differ only
                    // in the update-path state value.
                    response.ObjectMaintenanceQueueCount = business.Statistics.GetObjectMaintenanceQueueCount(request.RegisteredSystem, (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance);
                    response.SecurityMaintenanceQueueCount = business.Statistics.GetObjectMaintenanceQueueCount(request.RegisteredSystem, (int)cyravik.Contract.Common.dvUpdateAbspathCommand.SecurityMaintenance);
                    // This count takes no system argument, so it covers every system whatever
                    // RegisteredSystem holds.
                    response.IndexMaintenanceQueueCount = business.Statistics.GetIndexMaintenanceQueueCount();

                    // Both fulltext counts come from one grouped query, and a state with no rows
                    // leaves its count at 0.
                    var fulltextIndexStatus = business.Statistics.GetFullTextStatusData();
                    response.NeedsFulltextIndexingQueueCount = fulltextIndexStatus.NeedsFulltextIndexingQueueCount;
                    response.FulltextPropertyWriterQueueCount = fulltextIndexStatus.FulltextPropertyWriterQueueCount;

                    
                    // A RegisteredSystem of zero or less gives totals over all systems. For
                    // example, 0 counts every system's documents, while 3 counts only system 3.
                    response.TotalDocsCount = business.Statistics.GetTotalDocsCount(request.RegisteredSystem);
                    response.TotalObjectsCount = business.Statistics.GetTotalObjectsCount(request.RegisteredSystem);
                    // This is an in-process value, so it counts uploads on this server only.
                    response.CurrentlyActiveUploads = FileUploadHandler.CurrentlyActiveUploads;
                    response.TotalVersionsCount = business.Statistics.GetTotalVersionsCount(request.RegisteredSystem);
                    // The space figure is fixed text and is not computed.
                    response.TotalDocumentSpace = "n/a";

                    response.WriteLockedObjectsCount = ObjectBackgroundTask.GetObjectWriteLockCount();

                    response.TotalRunningWorkflows = business.Statistics.GetTotalRunningWorkflows(request.RegisteredSystem);
                    // This count and the processing-state count below split the current tasks of
                    // running workflows. This one takes tasks in the Wait state and the other
                    // takes every other state, so a running workflow's current task falls into
                    // exactly one of them.
                    response.TotalWorkflowsWaitingForUserCompletion = business.Statistics.GetTotalWorkflowsWaitingForUserCompletion(request.RegisteredSystem);
                    response.TotalWorkflowsInProcessingQueue = business.Statistics.GetTotalWorkflowsInProcessingQueue(request.RegisteredSystem);
                    response.TotalWorkflowsInProcessingState = business.Statistics.GetTotalWorkflowsInProcessingState(request.RegisteredSystem);
                    
                    // This is the all-systems maximum, so it is not narrowed by RegisteredSystem
                    // even when the session counts below are.
                    response.MaxConcurrentUsersCount = business.SessionManagement.GetMaxConcurrentUsersForAllSystems();
                    response.MaxConcurrentWorkflowUsersCount = LicenseChecker.MaxConcurrentWorkflowUsers;

                    // Only sessions in the Connected state are counted. The workflow count adds a
                    // licensed-workflow-user condition, so it can never exceed this one.
                    response.ActiveUserSessionsCount = business.Statistics.GetActiveUserSessionsCount(request.RegisteredSystem);
                    response.ActiveWorkflowUserSessionsCount = business.Statistics.GetActiveWorkflowUserSessionsCount(request.RegisteredSystem);

                    response.MaxSystems = LicenseChecker.MaxSystems;
                    // MaxLicenses uses the same value as MaxConcurrentUsersCount.
                    response.MaxLicenses = business.SessionManagement.GetMaxConcurrentUsersForAllSystems(); 
                    // No system argument is passed here either, unlike the session counts above.
                    response.UsedLicenses = business.SessionManagement.GetLicensesUsedBySystem();

                    response.BackgroundTaskInfo = new List<BackgroundTaskStatusInfo>();

                    // Adds one entry per background task. Each "BackgroundTask" substring is
                    // removed from the name before spacing is added, so "WorkflowBackgroundTask"
                    // is reduced to "Workflow" first.
                    foreach (var task in BackgroundTaskComposite.BackgroundTasks)
                    {
                        var taskInfo = new BackgroundTaskStatusInfo()
                        {
                            BackgroundTaskName = clsHelper.AddSpacesToSentence(task.BackgroundTaskName.Replace("BackgroundTask", ""), false),
                            LastRuntime = task.LastRuntime
                        };

                        response.BackgroundTaskInfo.Add(taskInfo);
                    }

                    // The index reader timestamp is listed alongside the task runtimes, although
                    // it is not a background task itself.
                    response.BackgroundTaskInfo.Add(new BackgroundTaskStatusInfo()
                    {
                        BackgroundTaskName = "Index Reader Timestamp",
                        LastRuntime = IndexWriterBackgroundTask.IndexReaderTimestamp
                    });

      
                });

            return response;
        }

    }


}
