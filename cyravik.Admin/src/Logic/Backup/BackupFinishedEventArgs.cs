/*
 * Carries the success flag and start time of a finished backup to event handlers.
 */
using System;

namespace cyravik.Admin.Logic.Backup
{
    public class BackupFinishedEventArgs : EventArgs
    {
        public bool Successful { get; set; }

        public DateTime Started { get; set; }
    }
}
