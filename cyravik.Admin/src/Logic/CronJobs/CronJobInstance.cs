using cyravik.AdminContract.Common;
using System.Threading;

namespace cyravik.Admin.Logic.CronJobs
{
    /// <summary>
    /// Baseclass of all Cron-Jobs. It provides the main function for background-work
    /// and an event-system which informs the attached master about the current state
    /// of the job.
    /// </summary>
    public class CronJobInstance
    {
        private string _config;
        public string Config { get { return _config; } }

        private dvCronJobEntry _entry;
        public dvCronJobEntry Entry { get { return _entry; } }

        private Thread _worker = null;

        bool _success = false;

        public CronJobInstance(string config, dvCronJobEntry entry)
        {
            _config = config;
            _entry = entry;

            // One thread per instance; a Thread cannot be restarted, so Start works only once per
            // instance.
            _worker = new Thread(Run);
        }

        /// <summary>
        /// Exceptions from the work are caught here and reported through Completed with a false
        /// result, so they never escape the worker thread.
        /// </summary>
        private void Run()
        {
            CronJobDoWorkEventArgs args = new CronJobDoWorkEventArgs();

            bool result = false;
            System.Exception ex = null;

            try
            {
                OnDoWork(args);
                result = args.Result;
            }
            catch (System.Exception exc)
            {
                ex = exc;
            }

            // Completed is raised on the worker thread, not on the thread that called Start.
            OnCompleted(new CronJobCompletedEventArgs(result, ex));
        }

        public void Start()
        {
            _worker.Start();
        }

        /// <summary>
        /// Raised on the calling thread; the percentage is passed on unchecked.
        /// </summary>
        public void ReportProgress(int percentProgress)
        {
            OnProgress(new CronJobProgressEventArgs(percentProgress));
        }

        /// <summary>
        /// Event for jobs, to process their actuall work.
        /// </summary>
        public event CronJobDoWorkEventHandler DoWork;

        protected virtual void OnDoWork(CronJobDoWorkEventArgs e)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            CronJobDoWorkEventHandler handler = DoWork;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Event to provide progress reporting to the master
        /// </summary>
        public event CronJobProgressEventHandler Progress;

        protected virtual void OnProgress(CronJobProgressEventArgs e)
        {
            CronJobProgressEventHandler handler = Progress;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Event to inform the master about the completed status of the job.
        /// </summary>
        public event CronJobCompletedEventHandler Completed;

        protected virtual void OnCompleted(CronJobCompletedEventArgs e)
        {
            CronJobCompletedEventHandler handler = Completed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
