using cyravik.Admin.Logic.UserManagement;

namespace cyravik.Admin.BackgroundTasks
{
    /// <summary>
    /// Ends admin sessions unused for longer than the session lifetime (20 minutes, as the session
    /// filter saves them).
    /// </summary>
    public class SessionCheckerBackgroundTask : IServerBackgroundTask
    {
        private const int SESSION_TIMEOUT_MINUTES = 20;

        public bool RunInSeparateThread
        {
            get { return false; }
        }

        public string BackgroundTaskName
        {
            get { return "SessionCheckerBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        public BackgroundTaskResult RunTask()
        {
            new BusinessUserManagement().ClearInactiveUserSessions(SESSION_TIMEOUT_MINUTES);
            return BackgroundTaskResult.Success;
        }

        public void RunTaskInNewThread()
        {
        }

        public void Cleanup()
        {
        }
    }
}
