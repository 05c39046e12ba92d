/*
 * DoWork handlers set Result; Run reads it afterwards, and it defaults to false.
 */
using System;

namespace cyravik.Admin.Logic.CronJobs
{
    public class CronJobDoWorkEventArgs : EventArgs
    {
        public bool Result { get; set; }
    }
}
