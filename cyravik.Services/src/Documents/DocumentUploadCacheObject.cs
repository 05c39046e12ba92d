using cyravik.Contract.Dto;
using cyravik.Data.Dal;

namespace cyravik.Services.Documents
{
    #region Helper Classes

    /// <summary>
    /// A pending document upload, cached under its upload guid by SetVersion until the file
    /// arrives: the user session that asked for it, the object and the preliminary version. After
    /// the import it carries the resulting object and version.
    /// </summary>
    internal class DocumentUploadCacheObject
    {
        internal string UploadGuid { get; set; }
        internal Usersessions ActiveUserSession { get; set; }
        internal int ObjectId { get; set; }
        internal int VersionId { get; set; }
        internal bool CheckIn { get; set; }
        internal bool IsFirstVersion { get; set; }
        internal string FileHash { get; set; }
        internal dtoObjects ResultObject { get; set; }
        internal dtoVersions ResultVersion { get; set; }
    }

    #endregion
}
