/*
 * Holds a background task whose only effect is static signalling: each new instance clears
 * StopSignal and resets BackupsInitialised, and Cleanup sets StopSignal to true, while RunTask
 * returns BackgroundTaskResult.None and the remaining task methods do nothing.
 */
using System.Threading;

using log4net;
using cyravik.AdminContract;

namespace cyravik.Admin.BackgroundTasks
{
	public class BackupStarterBackgroundTask : IServerBackgroundTask
	{
		private ILog _log = LogManager.GetLogger("cyravik.Admin.BackupStarterBackgroundTask");
		/// <summary>
		/// Static, so every instance shares one flag, and constructing any instance clears it
		/// again.
		/// </summary>
		internal static bool StopSignal = false;
		internal static ManualResetEvent BackupsInitialised = new ManualResetEvent(false);

		public BackupStarterBackgroundTask()
		{
			StopSignal = false;
			BackupsInitialised.Reset();
		}

		public bool RunInSeparateThread {
			get { 
				return true;
			}
		}

		public string BackgroundTaskName {
			get {
				return "BackupStarterBackgroundTask";
			}
		}

		public void Initialize()
		{
		}

		public BackgroundTaskResult RunTask()
		{
			return BackgroundTaskResult.None;
		}

		public void RunTaskInNewThread()
		{
		}

		public void Cleanup()
		{
			StopSignal = true;
		}
	}
}
