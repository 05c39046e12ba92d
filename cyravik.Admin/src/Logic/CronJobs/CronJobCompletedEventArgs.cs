/*
 * Immutable outcome of one job run: Run passes the DoWork handler's Result with a null Error, or
 * false plus the exception when the work throws.
 */
using System;

namespace cyravik.Admin.Logic.CronJobs
{
    public class CronJobCompletedEventArgs : EventArgs
    {
        private readonly bool _successful;
        private readonly Exception _error;

        public CronJobCompletedEventArgs(bool successful, Exception error)
        {
            _successful = successful;
            _error = error;
        }

        public bool Successful
        {
            get { return _successful; }
        }

        public Exception Error
        {
            get { return _error; }
        }
    }
}
