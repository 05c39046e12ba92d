namespace cyravik.Services.BatchImportAPI
{
    using System.Data;
    using cyravik.Contract.Operations.Import;
    using cyravik.Data.Dal;
    using cyravik.Services.Common;
    using cyravik.Services.RequestFilters;

    /// <summary>
    /// Announces an import set of the authenticated import user; the set itself follows through
    /// /fileupload?guid= with the returned upload guid.
    /// </summary>
    [NeedsDvImportUser]
    public class ImportAPI_UploadImportSetService : dvBaseImportAPIService
    {
        /// <summary>
        /// The upload guid is returned through the out parameter of UploadImportSet. The entity is
        /// mapped inside the unit of work, while the session that produced it is still in use.
        /// </summary>
        public object Post(ImportAPI_UploadImportSet request)
        {
            ImportAPI_UploadImportSetResponse response = new ImportAPI_UploadImportSetResponse();

            UnitOfWorkHelpers.Run(this.UnitOfWork, (_session) =>
            {
                BatchImportUploadWorker _importloader = new BatchImportUploadWorker(_session, this.ActiveImportUser);
                string uploadGuid;
                Batchimports batchImport = _importloader.UploadImportSet(request, out uploadGuid);

                response.BatchImport = StaticObjects.AutoMapperInstance.Map<Batchimports, cyravik.Contract.Dto.dtoBatchimports>(batchImport);
                response.UploadGuid = uploadGuid;
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
