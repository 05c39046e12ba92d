using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyravik.Admin.BackgroundTasks
{
    /// <summary>
    /// Runs the registered background tasks: each task's Initialize once (a task that runs in its
    /// own thread is started then), and on every RunTask the others in turn, repeating a task that
    /// answers Repeat up to ten times.
    /// </summary>
    public class BackgroundTaskComposite : IServerBackgroundTask
    {
        private readonly IEnumerable<IServerBackgroundTask> _backgroundTasks;
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Admin");

        public BackgroundTaskComposite(params IServerBackgroundTask[] backgroundTasks)
        {
            _backgroundTasks = backgroundTasks;
        }

        public bool RunInSeparateThread
        {
            get { return false; }
        }

        public string BackgroundTaskName
        {
            get { return "Composite"; }
        }

        public void Initialize()
        {
            foreach (IServerBackgroundTask backgroundTask in _backgroundTasks)
            {
                try
                {
                    // A task whose Initialize throws is logged and not started, and the rest still
                    // initialize.
                    backgroundTask.Initialize();
                    if (backgroundTask.RunInSeparateThread)
                    {
                        // The foreach variable is fresh in each iteration, so each lambda runs its
                        // own task. LongRunning hints that it should get its own thread rather
                        // than a pool thread.
                        Task.Factory.StartNew(() => { backgroundTask.RunTaskInNewThread(); }, TaskCreationOptions.LongRunning);
                    }
                    _log.InfoFormat("Initialized background task {0}", backgroundTask.BackgroundTaskName);
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("BackgroundTask: Error initializing task {0}. Details: {1}", backgroundTask.BackgroundTaskName, ex.ToString());
                }
            }
        }

        public BackgroundTaskResult RunTask()
        {
            var returnValue = BackgroundTaskResult.None;
            foreach (IServerBackgroundTask backgroundTask in _backgroundTasks)
            {
                // Tasks on their own thread were started in Initialize and are not run here.
                if (backgroundTask.RunInSeparateThread) continue;

                BackgroundTaskResult taskResult = BackgroundTaskResult.None;
                var repeatCounter = 0;
                do
                {
                    repeatCounter++;
                    // The tenth run of a task makes the whole call answer Repeat, whatever that
                    // run returns, and the loop stops after it.
                    if (repeatCounter == 10)
                        returnValue = BackgroundTaskResult.Repeat;
                    try
                    {
                        // A throw leaves taskResult at the previous run's value. After a Repeat
                        // the task is tried again; on the first run its turn ends.
                        taskResult = backgroundTask.RunTask();
                    }
                    catch (Exception ex)
                    {
                        _log.ErrorFormat("BackgroundTask: Error running task {0}. Details: {1}", backgroundTask.BackgroundTaskName, ex.ToString());
                    }
                } while (taskResult == BackgroundTaskResult.Repeat && repeatCounter < 10);
            }
            // None unless some task reached its tenth run.
            return returnValue;
        }

        public void RunTaskInNewThread()
        {
        }

        public void Cleanup()
        {
            // Every task gets Cleanup, including those whose Initialize failed. One that throws
            // doesn't stop the rest.
            foreach (IServerBackgroundTask backgroundTask in _backgroundTasks)
            {
                try
                {
                    backgroundTask.Cleanup();
                    _log.InfoFormat("Cleaned up background task {0}", backgroundTask.BackgroundTaskName);
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("BackgroundTask: Error cleaning up task {0}. Details: {1}", backgroundTask.BackgroundTaskName, ex.ToString());
                }
            }
        }
    }
}
