using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;


namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class represents the service API for the paged log rows of one batch import session
    /// </summary>
    [NeedsImportAdminRights]
    public class ImportAdmin_GetImportLogService : dvBaseSessionSecuredService
    {
        public object Get(ImportAdmin_GetImportLog request)
        {
            return Post(request);
        }

        public object Post(ImportAdmin_GetImportLog request)
        {
            var response = new ImportAdmin_GetImportLogResponse();

            #region Business

            UnitOfWorkHelpers.Run(
                this.UnitOfWork,
                (_session) =>
                {
                    var ba = new BusinessBatchImportAdministration(_session, this.ActiveUserSession);

                    int totalItemCount;
                    // Sorting, page size and page number go to the business layer unchanged. The
                    // total row count comes back through the out parameter.
                    response.LogList = ba.GetImportLog(request.BatchImportId, request.BatchImportSessionId, request.ResultSortConditions, request.PageSize, request.PageNumber, out totalItemCount);
                    response.TotalItemCount = totalItemCount;
                    response.PageSize = request.PageSize;
                    // Ceiling division: 21 rows at page size 20 gives (21 + 19) / 20 = 2 pages. A
                    // page size of zero or less reports a single page.
                    response.TotalPageCount = request.PageSize > 0 ? (totalItemCount + request.PageSize - 1) / request.PageSize : 1;
                },
                System.Data.IsolationLevel.ReadUncommitted);
            #endregion

            return response;
        }
    }
}
