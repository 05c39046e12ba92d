/*
 * Composite background task that owns a set of child tasks: it initializes them, runs the ones
 * meant for the caller's thread on each RunTask call, and cleans them up. Initialize starts
 * children that want their own thread on long-running tasks and then sets the static Active flag,
 * which RunTask requires before running any child. On a RunTask call after the scheduled license
 * time, it rereads and checks licenses and runs the OEM startup check before running children; a
 * failure in either stops that call. The child list and Active are static, so each new instance
 * replaces the list seen by all.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using cyravik.Services.Branding;
using cyravik.Services.Dashboard;
using cyravik.Services.Helper;
using cyravik.Services.Licensing;

namespace cyravik.Services.BackgroundTasks
{
    public class BackgroundTaskComposite : IServerBackgroundTask
    {
        /// <summary>
        /// Set by the constructor and exposed through the static BackgroundTasks property.
        /// </summary>
        private static IEnumerable<IServerBackgroundTask> _backgroundTasks;
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        private DateTime _nextLicenseCheck = DateTime.MinValue;
        /// <summary>
        /// Only updated when RunTask actually runs the children.
        /// </summary>
        private DateTime _lastRuntime = DateTime.Now;

        public BackgroundTaskComposite(params IServerBackgroundTask[] backgroundTasks)
        {
            _backgroundTasks = backgroundTasks;
            this._nextLicenseCheck = GetNextLicenseCheckDate();
        }
        /// <summary>
        /// Set true at the end of Initialize even when some children failed to initialize.
        /// </summary>
        public static bool Active { get; set; }
        public static IEnumerable<IServerBackgroundTask> BackgroundTasks
        {
            get { return _backgroundTasks; }
        }


        #region Implementation of IServerBackgroundTask

        bool IServerBackgroundTask.RunInSeparateThread
        {
            // The composite itself runs in the caller's thread; only its children may get their
            // own.
            get { return false; }
        }

        string IServerBackgroundTask.BackgroundTaskName
        {
            get { return "Composite"; }
        }

        void IServerBackgroundTask.Initialize()
        {
            foreach (IServerBackgroundTask backgroundTask in _backgroundTasks)
            {
                // A child that throws here is logged and skipped, and it is not started in its own
                // thread; the loop goes on with the next child.
                try
                {
                    backgroundTask.Initialize();
                    if (backgroundTask.RunInSeparateThread)
                    {
                        Task.Factory.StartNew(() => { backgroundTask.RunTaskInNewThread(); }, TaskCreationOptions.LongRunning);
                    }
                    _log.InfoFormat("Initialized background task {0}", backgroundTask.BackgroundTaskName);
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("BackgroundTask: Error initializing task {0}. Details: {1}", backgroundTask.BackgroundTaskName, ex.ToString());
                }
            }
            Active = true;
        }

        private DateTime GetNextLicenseCheckDate()
        { 
            // Picks 01:00 tomorrow plus a random 0 to 179 minutes, so the result lies between
            // 01:00 and 03:59 of the next day.
            var millisec = new Random().Next(180);
            var checktime = DateTime.Today;
            checktime = checktime.AddDays(1);
            checktime = checktime.AddHours(1);
            checktime = checktime.AddMinutes(millisec);
            return checktime;
        }

        BackgroundTaskResult IServerBackgroundTask.RunTask()
        {
            var returnValue = BackgroundTaskResult.None;

            // EVERY 24 hours 
            if ((_nextLicenseCheck < DateTime.Now))
            {
                // CHECK LICENSE
                _nextLicenseCheck = GetNextLicenseCheckDate(); 
                LicenseReader.ReadLicenses();
                try
                {
                    LicenseChecker.CheckLicenses();
                }
                catch (Exception ex)
                {
                    string logtext = $"Invalid product license. Details: {ex.Message}";
                    clsHelper.WriteEventLogEntry(logtext, EventLogEntryType.Warning);
                    _log.Error(logtext);
                    // On an invalid license the failure is written to the event log and the log,
                    // reported through UpdateLicenseInfo with TerminateProcess, and this call
                    // returns None without running the children.
                    LicenseInfo.UpdateLicenseInfo(this, logtext, null, LicenseInfo.LicenseAction.TerminateProcess);
                    return BackgroundTaskResult.None;
                }

                // PERFORM OEM STARTUP CHECK
                _log.Info("Starting OEM Startupcheck...");
                string oemMessage = null;
                if (ServerBrandManager.AppProfile.StartupCheck(out oemMessage))
                {
                    _log.Info("OEM Startupcheck successful...");
                }
                else
                {
                    clsHelper.WriteEventLogEntry("OEM Startupcheck failed: " + oemMessage, EventLogEntryType.Warning);
                    _log.Error("OEM Startupcheck failed: " + oemMessage);
                    // A failed OEM check is handled like a failed license check.
                    LicenseInfo.UpdateLicenseInfo(this, oemMessage, null, LicenseInfo.LicenseAction.TerminateProcess);
                    return BackgroundTaskResult.None;
                }

                // FETCH NEWSFEED
                Task.Factory.StartNew(() =>
                {
                    _log.Debug("Fetching newsfeed");
                    int count = NewsfeedHelper.RetrieveRssNewsfeed();
                    _log.DebugFormat("Retrieved {0} news items from newsfeed", count);
                });
            }

            returnValue = BackgroundTaskResult.None;

            // Before Initialize has set Active, the call returns None and no child runs.
            if (Active)
            {
                _lastRuntime = DateTime.Now;
                foreach (IServerBackgroundTask backgroundTask in _backgroundTasks)
                {
                    // Children on their own thread were started in Initialize and are skipped
                    // here.
                    if (backgroundTask.RunInSeparateThread) continue;

                    BackgroundTaskResult taskResult = BackgroundTaskResult.None;
                    var repeatCounter = 0;

                    // A child returning Repeat runs again, up to ten runs in total, with a 10 ms
                    // pause after each run. A run that throws is logged and leaves taskResult at
                    // the previous run's value. When any child reaches its tenth run, the
                    // composite returns Repeat, whatever that run returns.
                    do
                    {
                        repeatCounter++;
                        if (repeatCounter == 10)
                            returnValue = BackgroundTaskResult.Repeat;

                        try
                        {
                            taskResult = backgroundTask.RunTask();
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("BackgroundTask: Error running task {0}. Details: {1}",backgroundTask.BackgroundTaskName, ex.ToString());
                        }
                                                
                        // Warte bevor die Tasks, die mehrfach aufgrund eines Rückgabewertes neu ausgeführt werden sollen, neu starten
                        System.Threading.Thread.Sleep(10);
                    } while (taskResult == BackgroundTaskResult.Repeat && repeatCounter < 10);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Nothing to do, since RunInSeparateThread is false for the composite.
        /// </summary>
        void IServerBackgroundTask.RunTaskInNewThread()
        {
        }
        
        void IServerBackgroundTask.Cleanup()
        {
            // Each child is cleaned up even if an earlier one threw; errors are only logged.
            foreach (IServerBackgroundTask backgroundTask in _backgroundTasks)
            {
                try
                {
                    backgroundTask.Cleanup();
                    _log.InfoFormat("Cleaned up background task {0}",backgroundTask.BackgroundTaskName);
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("BackgroundTask: Error cleaning up task {0}. Details: {1}",backgroundTask.BackgroundTaskName,ex.ToString());
                }
            }
        }
     
        DateTime IServerBackgroundTask.LastRuntime
        {
            // Time at which the children last started a run, not when the license check last ran.
            get { return _lastRuntime; }
        }
        #endregion
    }

}
