/*
 * Serves GetHistory the same way for GET and POST. It clamps the page size, runs the business
 * layer's GetLoggings in a read-uncommitted unit of work, and maps the entries to dtoLogging along
 * with paging totals.
 */
using cyravik.Contract.Operations.Browsing;
using cyravik.Services.Common;
using cyravik.Contract.Dto;
using System.Data;
using NHibernate;
using System.Collections.Generic;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;

namespace cyravik.Services.History
{
    public class GetHistoryService : dvBaseSessionSecuredService
    {
        public object Get(GetHistory request)
        {
            return Post(request);
        }

        public object Post(GetHistory request)
        {
            var result = new GetHistoryResponse();

            // Out-of-range sizes fall back to 200 instead of failing, so both 0 and 5000 become
            // 200.
            if (request.PageSize < 1 || request.PageSize > 1000) request.PageSize = 200;
            result.PageSize = request.PageSize;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                int totalItemCount = 0;

                var loggings = _business.Logging.GetLoggings(request, out totalItemCount, request.IncludeReadAccessItems);
                result.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Logging>, IList<dtoLogging>>(loggings);

                result.TotalItemCount = totalItemCount;
                // Ceiling division: 450 items at 200 per page gives 2 full pages, plus 1 for the
                // remaining 50, so 3 pages. Zero items gives 0 pages.
                int totalPageCount = totalItemCount / result.PageSize;
                if (totalItemCount % result.PageSize > 0) totalPageCount++;
                result.TotalPageCount = totalPageCount;
            }, IsolationLevel.ReadUncommitted);

            return result;
        }
    }
}
