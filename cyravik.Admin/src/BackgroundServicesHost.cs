/*
 * Runs one background task object on a dedicated loop: Initialize once at start, then RunTask
 * repeatedly with a fixed pause, and Cleanup when stopped.
 */
using System.Threading;
using System.Threading.Tasks;
using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Helpers;
using log4net;
using ServiceStack;

namespace cyravik.Admin
{
    class BackgroundServicesHost
    {
        IServerBackgroundTask _taskComposite = null;
        int _backgroundWorkerWaitSeconds = 20;

        internal BackgroundServicesHost(IServerBackgroundTask taskComposite)
        {
            this._taskComposite = taskComposite;
        }

        internal void StartBackgroundServices()
        {
            _taskComposite.Initialize();

            // LongRunning suits this loop, which never returns.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    _taskComposite.RunTask();
                    // The pause follows each run, so runs start 20 seconds plus the run's own
                    // duration apart.
                    System.Threading.Thread.Sleep(_backgroundWorkerWaitSeconds * 1000);
                }
            }, TaskCreationOptions.LongRunning);
        }

        internal void StopBackgroundServices()
        {
            _taskComposite.Cleanup();
        }
    }
}
