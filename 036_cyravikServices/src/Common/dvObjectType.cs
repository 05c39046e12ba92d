namespace cyravik.Services.Common
{
    /// <summary>
    /// Ids of the built-in object types: users 1 and groups 2, as the services compare them,
    /// documents 3 and folders 4, as the documentation service creates them; libraries 5, on which the
    /// system workflows of a new registered system are registered.
    /// </summary>
    public enum dvObjectType
    {
        User = 1,
        Group = 2,
        Document = 3,
        Folder = 4,
        Library = 5
    }
}
