using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using System.Threading.Tasks;

namespace cyravik.Server
{
    /// <summary>
    /// Helper class for background tasks and workers
    /// </summary>
    class BackgroundServicesHost
    {
        /// <summary>
        /// Wait between the task runs
        /// </summary>
        int _backgroundWorkerWaitSeconds = 20;
        IServerBackgroundTask _taskComposite = null;
        
        /// <summary>
        /// Construct class
        /// </summary>
        /// <param name="taskComposite">Composite object</param>
        internal BackgroundServicesHost(IServerBackgroundTask taskComposite)
        {
            _taskComposite = taskComposite;
        }

        /// <summary>
        /// Start background services
        /// </summary>
        internal void StartBackgroundServices()
        {
            // Nothing is scheduled in maintenance mode, so Cleanup is the only call the composite
            // gets from this class.
            if (!StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode)
            {
                // Initialize runs once on a pool thread; the loop continuation starts only after
                // it completes, whether it succeeded or threw.
                Task.Factory.StartNew(() =>
                {
                    _taskComposite.Initialize();
                }).ContinueWith((t) =>
                {
                    // The loop never exits, and an exception thrown by RunTask ends the
                    // continuation and stops all further runs.
                    while (true)
                    {
                        BackgroundTaskResult result = _taskComposite.RunTask();
                        if (result == BackgroundTaskResult.Repeat)
                        {
                            // Repeat still pauses one second so the loop does not
                            // spin.
                            System.Threading.Thread.Sleep(1000);
                        }
                        else
                        {
                            // Any other result waits the full interval, 20 * 1000 = 20000 ms.
                            System.Threading.Thread.Sleep(_backgroundWorkerWaitSeconds * 1000);
                        }
                    }
                }, TaskContinuationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Stop background services
        /// </summary>
        internal void StopBackgroundServices()
        {
            _taskComposite.Cleanup();
        }
    }
}
