/*
 * Serves a paged search query. The page size is normalised first. The business layer then runs the
 * query inside a unit of work under read-uncommitted isolation, and the response carries the
 * result list with item and page totals.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Search;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate;
using System.Data;
using cyravik.Services.RequestFilters;
using cyravik.Data.Dal;

namespace cyravik.Services.SearchFunctions
{
    [SupportsRequestContext()]
    public class GetQueryResultSetService : dvBaseSessionSecuredService
    {
        public object Get(GetQueryResultSet request)
        {
            return Post(request);
        }

        public object Post(GetQueryResultSet request)
        {
            GetQueryResultSetResponse response = new GetQueryResultSetResponse();

            // Out-of-range sizes fall back to 200. A size of 0 or 1001 becomes 200, while 1 and
            // 1000 are kept.
            if (request.PageSize < 1 || request.PageSize > 1000) request.PageSize = 200;
            response.PageSize = request.PageSize;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                int totalCount = 0;
                response.ResultList = _business.Search.GetQueryResultSet(request, out totalCount);

                response.TotalItemCount = totalCount;
                // This is ceiling division. 401 items at 200 per page give 2 full pages plus a
                // remainder of 1, so 3 pages. 0 items give 0 pages.
                int totalPage = totalCount / response.PageSize;
                if (totalCount % response.PageSize > 0) totalPage++;
                response.TotalPageCount = totalPage;
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
