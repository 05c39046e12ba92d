/*
 * Handles a POST that starts batch imports for the IDs in the request on behalf of the
 * authenticated import user. The work runs through BatchImportUploadWorker inside one unit of work
 * at ReadUncommitted. The response is a fresh ImportAPI_StartImportResponse that carries no
 * result, so failures surface only as exceptions.
 */
namespace cyravik.Services.BatchImportAPI
{
    using System.Data;
    using ServiceStack;
    using cyravik.Contract.Common;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Exceptions;
    using cyravik.Contract.Operations.Import;
    using cyravik.Data.Dal;
    using cyravik.Services.Common;
    using cyravik.Services.RequestFilters;
    using cyravik.Services.Helper;
    using System.Resources;
    using cyravik.Services.Export;
    using cyravik.Services.Documents;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System.Net.Http.Headers;

    /// <summary>
    /// ImportAPI_StartImport service implementation
    /// </summary>
    [NeedsDvImportUser]
    public class ImportAPI_StartImportService : dvBaseImportAPIService
    {
        /// <summary>
        /// ImportAPI_StartImport method implementation for POST request
        /// </summary>
        /// <param name="request">ImportAPI_StartImport service request contract instance</param>
        /// <returns>ImportAPI_StartImport service response contract instance</returns>
        public object Post(ImportAPI_StartImport request)
        {
            ImportAPI_StartImportResponse response = new ImportAPI_StartImportResponse();

            // The worker is bound to this unit of work's session, so starting the imports and its
            // database work share one session.
            UnitOfWorkHelpers.Run(this.UnitOfWork, (_session) =>
            {
                BatchImportUploadWorker _importloader = new BatchImportUploadWorker(_session, this.ActiveImportUser);
                _importloader.StartImport(request.BatchImportIds);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
