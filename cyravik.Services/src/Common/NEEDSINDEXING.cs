namespace cyravik.Services.Common
{
    /// <summary>
    /// Versions.Needsindexing: 0 is done; IMMEDIATE queues the version for the document
    /// services, which hand it on as PROPERTYWRITER (42, the FulltextPropertyWriter task's work
    /// list); a version that fails is left as Error (15).
    /// </summary>
    public enum NEEDSINDEXING
    {
        IMMEDIATE = 1,
        Error = 15,
        PROPERTYWRITER = 42
    }
}
