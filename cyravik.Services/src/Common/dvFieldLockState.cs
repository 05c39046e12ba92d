namespace cyravik.Services.Common
{
    /// <summary>
    /// Objecttypedefinition.Lockstate: 0 leaves the field open; UserLocked makes it read-only
    /// except on new and copied objects; AlwaysLocked makes it read-only except on copies.
    /// </summary>
    public enum dvFieldLockState
    {
        UserLocked = 1,
        AlwaysLocked = 2
    }
}
