/*
 * States a file can hold, through locking, uploading and unlocking; NotMonitored is zero, so it is
 * the default value.
 */
namespace cyravik.Client.Edit
{
    public enum FileState
    {
        NotMonitored,
        Locked,
        ChangedOutside,
        UploadPending,
        Uploading,
        Aborted,
        Error,
        Rescued,
        Synced,
        UnlockPending,
        UnlockError,
        Unlocked,
        Open,
        Checkout
    }
}
