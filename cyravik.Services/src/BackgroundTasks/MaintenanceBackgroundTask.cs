/*
 * Clears workspace entries once a day when StaticObjects.Restrictions contains the key
 * "DailyCleanupMyWorkspace". The next check time is kept only in memory, so the first call after
 * start deletes at once and sets the next run to 1 am on the following day. The work runs directly
 * in RunTask, since RunInSeparateThread is false, and an error is logged and reported as Error.
 */
using System;
using cyravik.Services.Common;
using System.Data;
using log4net;
using cyravik.Data.Dal;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.BackgroundTasks
{
    public class MaintenanceBackgroundTask : IServerBackgroundTask
    {
        protected ILog _log = LogManager.GetLogger("cyravik.Server");

        private DateTime _lastRuntime = DateTime.Now;

        public bool RunInSeparateThread
        {
            get { return false; }
        }

        public string BackgroundTaskName
        {
            get { return "MaintenanceBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        private DateTime? _nextWorkspaceCheck = null;
        public BackgroundTaskResult RunTask()
        {
            _lastRuntime = DateTime.Now;
            BackgroundTaskResult result = BackgroundTaskResult.None;

            

            // Daily clean: Clear my workspace
            if (StaticObjects.Restrictions.ContainsKey("DailyCleanupMyWorkspace"))
            {
                try
                {
                    // Deletes every row whose Dateadded is at or before midnight at the start of
                    // today.
                    if (!_nextWorkspaceCheck.HasValue || _nextWorkspaceCheck < DateTime.Now)
                    {
                        UnitOfWorkHelpers.Run(new UnitOfWork(null), delegate (ISession session) {
                            // Set before the delete runs, so when the delete throws, no new
                            // attempt is made until that time.
                            _nextWorkspaceCheck = GetNextWorkspaceCheckDate(); 
                            IQuery query = session.CreateQuery("delete from Myworkspace w where w.Dateadded <= :nowdate");
                            query.SetParameter("nowdate", DateTime.Today);
                            query.ExecuteUpdate();
                        }, IsolationLevel.ReadUncommitted);

                        result &= BackgroundTaskResult.Success;
                    }
                } catch (Exception ex)
                {
                    _log.Error("MaintenanceBackgroundTask: Error running task while clearing daily workspace objects.", ex);  
                    result = BackgroundTaskResult.Error;
                }
            }

            return result;
        }

        private DateTime GetNextWorkspaceCheckDate()
        {
            // For example, a run at 14:00 gives 01:00 the next day. A run at 00:30 also gives
            // 01:00 the next day, not 01:00 of the same day.
            DateTime nextWSCheck = DateTime.Today;
            nextWSCheck = nextWSCheck.AddDays(1);
            nextWSCheck = nextWSCheck.AddHours(1);  // 1am
            return nextWSCheck;
        }

        public void RunTaskInNewThread()
        {
        }


        public void Cleanup()
        {
        }

        #region IServerBackgroundTask Members

        public DateTime LastRuntime
        {
            get { return _lastRuntime; }
        }

        #endregion
    }
}
