/*
 * Lists backup lifecycle states; CREATED is zero and thus the default.
 */
namespace cyravik.Admin.Logic.Backup
{
    public enum BackupState
    {
        CREATED = 0,
        INITIALIZED = 1,
        WORKING = 2,
        ERROR = 3,
        ABORT = 4,
        FINISHED = 5
    }
}
