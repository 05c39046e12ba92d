/*
 * Defines the callback shape for handlers of a finished backup.
 */
using d = cyravik.Admin.Logic.Database;

namespace cyravik.Admin.Logic.Backup
{
    public delegate void BackupFinishedEventHandler(object sender, BackupFinishedEventArgs e);
}
