using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using log4net;
using System.Threading.Tasks;

namespace cyravik.Server
{
    /// <summary>
    /// Helper class for background tasks and workers
    /// </summary>
    class BackgroundServicesHost
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Server");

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
                // it completes, and the loop runs only if it succeeded.
                Task.Factory.StartNew(() =>
                {
                    _taskComposite.Initialize();
                }).ContinueWith((t) =>
                {
                    if (t.IsFaulted)
                    {
                        _log.Error("Could not initialize the background tasks. Details: " + t.Exception.ToString());
                        return;
                    }
                    // The loop runs until RunTask throws, which only the composite's licence and
                    // OEM checks do; the error is logged and no further runs follow.
                    while (true)
                    {
                        BackgroundTaskResult result;
                        try
                        {
                            result = _taskComposite.RunTask();
                        }
                        catch (System.Exception ex)
                        {
                            _log.Error("Background tasks stopped. Details: " + ex.ToString());
                            return;
                        }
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
