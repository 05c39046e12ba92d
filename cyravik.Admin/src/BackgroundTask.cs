/*
 * Defines the contract a server background task implements and the outcome values its RunTask call
 * reports.
 */
namespace cyravik.Admin
{
    public enum BackgroundTaskResult
    {
        Success,
        Repeat,
        Error,
        None
    }

    public interface IServerBackgroundTask
    {
        bool RunInSeparateThread { get; }

        string BackgroundTaskName { get; }

        void Initialize();

        BackgroundTaskResult RunTask();

        void RunTaskInNewThread();

        void Cleanup();
    }
}
