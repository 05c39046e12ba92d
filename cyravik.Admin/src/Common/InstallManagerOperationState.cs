namespace cyravik.Admin.Common
{
    /// <summary>
    /// State of the installation manager (InstallManager.OperationState); the web start page picks its
    /// start-up option from it. Nothing is the state before the products were checked.
    /// </summary>
    public enum InstallManagerOperationState
    {
        Nothing,
        Normal,
        NotInstalled,
        Updateable,
        Upgradeable,
        Configuration,
        Accept,
        LicenseRequired,
        InstallLicense,
        Running,
        Installing,
        Upgrading,
        Completed,
        Finished,
        Aborted,
        Error
    }
}
