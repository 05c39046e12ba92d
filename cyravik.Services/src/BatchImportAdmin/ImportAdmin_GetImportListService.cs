using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Collections.Generic;


namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class represents the service API for the paged list of batch imports
    /// </summary>
    [NeedsImportAdminRights]
    public class ImportAdmin_GetImportListService : dvBaseSessionSecuredService
    {
        public object Get(ImportAdmin_GetImportList request)
        {
            return Post(request);
        }

        public object Post(ImportAdmin_GetImportList request)
        {
            var response = new ImportAdmin_GetImportListResponse();

            #region Business

            UnitOfWorkHelpers.Run(
                this.UnitOfWork,
                (_session) =>
                {
                    var ba = new BusinessBatchImportAdministration(_session, this.ActiveUserSession);

                    int totalItemCount;
                    // The list is restricted to the system of the active user session, whatever
                    // the request contains.
                    var imports = ba.GetImportList(request, this.ActiveUserSession.Systemreference, out totalItemCount);

                    response.ImportList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Batchimports>, IList<cyravik.Contract.Dto.dtoBatchimports>>(imports);
                    response.TotalItemCount = totalItemCount;
                    response.PageSize = request.PageSize;
                    // Ceiling division gives the page count: 25 items at page size 10 gives (25 +
                    // 9) / 10 = 3 pages. Zero items give 0 pages, and a page size of zero or less
                    // reports 1 page.
                    response.TotalPageCount = request.PageSize > 0 ? (totalItemCount + request.PageSize - 1) / request.PageSize : 1;
                },
                System.Data.IsolationLevel.ReadUncommitted);
            #endregion

            return response;
        }
    }
}
