using cyravik.AdminContract.Common;

namespace cyravik.Admin.Logic.Backup
{
    /// <summary>
    /// Progress and messages of a running backup or restore (BackupInstance/RestoreInstance.BackupInformationEvent).
    /// </summary>
    public delegate void BackupInformationEventHandler(object sender, AdminInformationEventArgs e);
}
