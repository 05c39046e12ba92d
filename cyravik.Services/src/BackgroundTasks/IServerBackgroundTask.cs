using System;

namespace cyravik.Services.BackgroundTasks
{
    public interface IServerBackgroundTask
    {
        //
        // Summary:
        //     Determines if the Backgroundtask runs in a separate thread or not
        bool RunInSeparateThread { get; }

        //
        // Summary:
        //     Name of the Backgroundtask. Has to be the same between restarts
        string BackgroundTaskName { get; }

        void Initialize();

        /// <summary>
        /// Only RunTask returns a result. RunTaskInNewThread returns nothing, so its outcome is not
        /// reported through this interface.
        /// </summary>
        BackgroundTaskResult RunTask();

        void RunTaskInNewThread();

        void Cleanup();

        //
        // Summary:
        //     The point in time when the BackgroundTask was last run
        DateTime LastRuntime { get; }
    }
}
