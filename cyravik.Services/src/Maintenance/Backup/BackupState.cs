/*
 * Backup stages: created, initialized, database, EXTLOGDBS, file system, then error, abort or
 * finished.
 */
namespace cyravik.Services.Maintenance.Backup
{
    public enum BackupState
    {
        CREATED,
        INITIALIZED,
        DATABASE,
        EXTLOGDBS,
        FILESYSTEM,
        ERROR,
        ABORT,
        FINISHED
    }//of enum    
}//of namespace 
