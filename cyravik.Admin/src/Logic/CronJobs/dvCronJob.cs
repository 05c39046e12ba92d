using cyravik.AdminContract.Common;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using Trigger.NET;

namespace cyravik.Admin.Logic.CronJobs
{
    /// <summary>
    /// Connection to Trigger.NET - Implements the backbone for the "Master"
    /// of the individual job instances.
    /// </summary>
    public class dvCronJob : IJob
    {
        private JobContext _context;

        internal JobContext Context { get { return _context; } }

        private dvCronJobEntry _entry = null;

        internal dvCronJobEntry Entry { get { return _entry; } }

        public dvCronJob()
        {
        }

        public dvCronJob(dvCronJobEntry entry)
        {
            _entry = entry;
        }

        private CronJobInstance _job;
        private DateTime _started;

        /// <summary>
        /// Called from TriggerNET. Starts an individual job instance. The Execution
        /// itself is only a trigger of the async execution of the job. Therefore
        /// it may be finished, before the job is really complete.
        /// </summary>
        /// <param name="context"></param>
        public void Execute(JobContext context)
        {
            _context = context;

            // we need the cronjob object, but only the guid is passed to us by Trigger.NET
            // so we need to search it ourselfs.
            if (_entry == null)
            {
                var list = CronJobManager.Instance.GetCronJobs();

                if (list != null)
                {
                    var job = list.FirstOrDefault(j => j.Entry.Guid.Equals(_context.JobId));

                    if (job != null)
                    {
                        _entry = job.Entry;
                    }
                }
            }

            // Job types other than backup and license reactivation are ignored without any log
            // entry.
            if (_entry != null)
            {
                if (_entry.JobType == dvJobType.Backup)
                {
                    _job = new BackupJob(_entry.Parameter, _entry);
                    // The start time is taken just before starting so it can be reported with the
                    // result when the job completes.
                    _started = DateTime.Now;
                    _job.Completed += new CronJobCompletedEventHandler(_job_Completed);
                    _job.Start();
                }
                else if (_entry.JobType == dvJobType.LicenseReactivation)
                {
                    _job = new LicenseReactivationJob(_entry.Parameter, _entry);
                    _started = DateTime.Now;
                    _job.Completed += new CronJobCompletedEventHandler(_job_Completed);
                    _job.Start();
                }
            }
            else
            {
                _log.Error("Could not find cronjob entry (" + _context.JobId.ToString() + "). Maybe it was deleted...");
            }
        }

        /// <summary>
        /// Runs on the job's worker thread after the work ends, possibly long after Execute has
        /// returned.
        /// </summary>
        private void _job_Completed(object sender, CronJobCompletedEventArgs e)
        {
            CronJobManager.Instance.CronJobExecuted(_context.JobId, _started, e.Successful);
        }

        protected static ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
