/*
 * Delegate type for backup information events, carrying sender and GlobalInformationEventArgs.
 */
using cyravik.Contract.Common;

namespace cyravik.Services.Maintenance.Backup
{
    public delegate void BackupInformationEventHandler(object sender, GlobalInformationEventArgs e);
}
