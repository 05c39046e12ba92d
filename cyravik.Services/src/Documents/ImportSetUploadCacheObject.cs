/*
 * Holder pairing a Batchimportsessions record with a StartImportAfterUpload flag; it has no logic.
 */
using cyravik.Data.Dal;

namespace cyravik.Services.Documents
{
    #region Helper Classes

    internal class ImportSetUploadCacheObject
    {
        internal Batchimportsessions BatchImportSession { get; set; }
        internal bool StartImportAfterUpload { get; set; }
    }

    #endregion
}
