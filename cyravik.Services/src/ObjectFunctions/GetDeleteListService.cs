/*
 * Returns one page of the delete list to callers with batch-delete admin rights. GET is forwarded
 * to POST, which normalises the page size, reads the page through the delete business logic at
 * read-uncommitted isolation and maps it to DTOs along with the total item and page counts.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using NHibernate.Util;
using ServiceStack;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace cyravik.Services.ObjectFunctions
{
    [NeedsBatchDeleteAdminRights]
    public class GetDeleteListService : dvBaseSessionSecuredService
    {
        public object Get(BatchDeletionAdmin_GetDeleteList request)
        {
            return Post(request);
        }

        public object Post(BatchDeletionAdmin_GetDeleteList request)
        {
            var response = new BatchDeletionAdmin_GetDeleteListResponse();

            // Page sizes outside 1 to 1000 are replaced by 200, so a request for 0 or 5000 rows
            // gets pages of 200.
            if (request.PageSize < 1 || request.PageSize > 1000)
                request.PageSize = 200;

            response.PageSize = request.PageSize;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                int count = 0;
                var result = _business.ObjectDelete.GetDeleteList(request.ResultSortConditions, request.PageSize, request.PageNumber, out count);
                response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Objects>, IList<dtoObjectsBase>>(result);
                response.TotalItemCount = count;
                // The page count is rounded up: 450 items in pages of 200 give 2 full pages plus a
                // remainder of 50, so 3 pages; 0 items give 0 pages.
                int pages = count / response.PageSize;
                if (count % response.PageSize > 0)
                    pages++;
                response.TotalPageCount = pages;
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
