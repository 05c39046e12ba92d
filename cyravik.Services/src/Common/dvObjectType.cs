namespace cyravik.Services.Common
{
    /// <summary>
    /// Ids of the built-in object types: users 1 and groups 2, as the services compare them,
    /// documents 3 and folders 4, as the documentation service creates them; a library, on which the system
    /// workflows of a new registered system are registered, is a folder (types 5 and 6 are the cloud
    /// plug-in's folders).
    /// </summary>
    public enum dvObjectType
    {
        User = 1,
        Group = 2,
        Document = 3,
        Folder = 4,
        Library = Folder
    }
}
