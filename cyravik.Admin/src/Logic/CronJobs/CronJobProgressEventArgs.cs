/*
 * Carries a percentage from ReportProgress to Progress handlers, passing the value through
 * unchecked and without any range limit.
 */
using System;

namespace cyravik.Admin.Logic.CronJobs
{
    public class CronJobProgressEventArgs : EventArgs
    {
        private int _percentProgress;
        public int Progress { get { return _percentProgress; } }

        public CronJobProgressEventArgs(int percentProgress)
        {
            _percentProgress = percentProgress;
        }
    }
}
