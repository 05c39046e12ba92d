namespace cyravik.Client.Setup.UI
{
    /// <summary>
    /// Values match Windows error codes so they can be compared directly with codes the engine
    /// reports.
    /// </summary>
    public enum Error
    {
        /// <summary>
        /// The error indicates the user cancelled the operation.
        /// </summary>
        UserCancelled = 1223, // ERROR_CANCELLED
    }

    /// <summary>
    /// Enumerates the possible effective installation states of the bootstrapper application.
    /// </summary>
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
