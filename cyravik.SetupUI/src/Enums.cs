/*
 * Status values for the setup UI: an error code, plus the stages of an update check and of an
 * installation run.
 */
namespace cyravik.SetupUI
{
    public enum Error
    {
        UserCancelled = 1223,
    }

    public enum UpdateState
    {
        Unknown,
        Initializing,
        Checking,
        Current,
        Available,
        Failed,
    }

    public enum InstallationState
    {
        Initializing,
        DetectedAbsent,
        DetectedPresent,
        DetectedNewer,
        Applying,
        Applied,
        Failed,
    }
}
