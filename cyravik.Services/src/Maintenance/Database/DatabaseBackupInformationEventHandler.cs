/*
 * Delegate type for database backup information events with GlobalInformationEventArgs.
 */
using cyravik.Contract.Common;

namespace cyravik.Services.Maintenance.Database
{
    public delegate void DatabaseBackupInformationEventHandler(object sender, GlobalInformationEventArgs e);
}
