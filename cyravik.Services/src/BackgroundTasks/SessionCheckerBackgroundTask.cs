/*
 * Runs session and workspace housekeeping inside one read-uncommitted unit of work;
 * RunInSeparateThread is false and RunTask holds all the work. It deletes sessions in state 0 that
 * have expired or lack a reactivation token, then moves sessions in state 1 to state 0 once their
 * disconnection interval has passed since last activity. When the DailyCleanupMyWorkspace
 * restriction is present, it also deletes workspace entries added up to today's midnight. Each
 * part has its own try/catch, so a failure in one still lets the other run, and either catch logs
 * the error and sets the result to Error.
 */
using NHibernate;
using System;
using System.Linq;
using cyravik.Data.Dal;
using cyravik.Services.Common;

namespace cyravik.Services.BackgroundTasks
{
    public class SessionCheckerBackgroundTask : IServerBackgroundTask
    {
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        private int _sessionExpiryTimeout = 1;
        private DateTime _lastRuntime = DateTime.Now;

        public bool RunInSeparateThread
        {
            get
            {
                return false;
            }
        }

        public string BackgroundTaskName
        {
            get
            {
                return "SessionCheckerBackgroundTask";
            }
        }

        public void Initialize()
        {
        }

        public BackgroundTaskResult RunTask()
        {
            // Set before any work, so it records the attempt even when both parts fail.
            _lastRuntime = DateTime.Now;

            BackgroundTaskResult res = BackgroundTaskResult.None;
            UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
            {
                #region "Check Sessions"
                try
                {
                    // Delete all old session
                    var query = session.CreateQuery("delete from Usersessions u where ((u.Expires is not null and u.Expires < :nowdate) or u.ReactivationToken is null) and u.Sessionstate=0");
                    // Compared with local time, so Expires must be stored the same way for the
                    // test to hold.
                    query.SetParameter<DateTime>("nowdate", DateTime.Now);
                    query.ExecuteUpdate();

                    // Check for Disconnection
                    var criteria = session.CreateCriteria<Usersessions>();
                    criteria.Add(NHibernate.Criterion.Restrictions.Eq("Sessionstate", 1));
                    var tempUserSessionList = criteria.List<Usersessions>().ToList();
                    foreach (var tempSession in tempUserSessionList)
                    {
                        // Example: interval 15 with last activity at 10:00 flips the session on
                        // any run after 10:15, while an interval of 0 never flips it; because the
                        // delete ran first, a flipped session is removed only on a later run and
                        // only if it has expired or lacks a reactivation token.
                        if (tempSession.DisconnectionInterval > 0 && tempSession.Lastactivity.AddMinutes(tempSession.DisconnectionInterval) < DateTime.Now)
                        {
                            tempSession.Sessionstate = 0;
                            session.Update(tempSession);
                        }
                    }

                    res = BackgroundTaskResult.Success;
                }
                catch (Exception ex)
                {
                    _log.Error("SessionCheckerBackgroundTask: Error running task while checking sessions.", ex);
                    res = BackgroundTaskResult.Error;
                }
                #endregion

                #region "Check Workspaces"
                try
                {
                    if (StaticObjects.Restrictions.ContainsKey("DailyCleanupMyWorkspace"))
                    {
                        // daily cleanup of my workspace: delete all workspace entries that are older that today
                        var query = session.CreateQuery("delete from Myworkspace w where(w.Dateadded<= :nowdate)");
                        // DateTime.Today is midnight, so entries from earlier days and any stamped
                        // exactly at midnight are removed, while later ones from today stay.
                        query.SetParameter<DateTime>("nowdate", DateTime.Today);

                        query.ExecuteUpdate();

                        res &= BackgroundTaskResult.Success;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("SessionCheckerBackgroundTask: Error running task while clearing daily workspace objects.", ex);
                    res = BackgroundTaskResult.Error;
                }
                #endregion
            }, System.Data.IsolationLevel.ReadUncommitted);
            return res;
        }

        public void RunTaskInNewThread()
        {
        }

        public void Cleanup()
        {
        }

        public DateTime LastRuntime => _lastRuntime;
    }
}
