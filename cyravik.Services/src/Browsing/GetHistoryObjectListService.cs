/*
 * Returns one page of history objects: the page size is normalised, the business layer is queried
 * read-only inside a unit of work, and the entities are mapped to DTOs with total item and page
 * counts.
 */
using System.Collections;
using System.Collections.Generic;
using ServiceStack;
using cyravik.Contract.Operations.Browsing;
using cyravik.Services.Common;
using NHibernate;
using cyravik.Data.Dal;
using cyravik.Contract.Dto;

namespace cyravik.Services.Browsing
{
	/// <summary>
	/// Web service hosted by ServiceStack for called operation 'GetHistoryObjectList'
	/// </summary>
    public class GetHistoryObjectListService : dvBaseSessionSecuredService
    {

		public object Get(GetHistoryObjectList request)
		{
			// GET reuses the POST path, so both verbs behave the same.
			return Post(request);
		}

        public object Post(GetHistoryObjectList request)
        {
	        GetHistoryObjectListResponse response = new GetHistoryObjectListResponse();
	        // Sizes outside 1..1000 become 200 (0 → 200, 5000 → 200), and the request itself is
	        // changed, so the query uses the normalised size.
	        if (request.PageSize < 1 || request.PageSize > 1000)
				request.PageSize = 200;

	        response.PageSize = request.PageSize;
	        UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate(ISession _session, BusinessConnector _business)
		        {
			        _business.Browsing.IsReadOnly = true;
			        int itemCount = 0;
			        IList<Objects> resultList = _business.Browsing.GetHistoryObjectList(request, out itemCount);
			        response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(resultList);
			        response.TotalItemCount = itemCount;
			        // Ceiling division: 450 items at 200 per page gives 2 remainder 50, so 3
			        // pages; 0 items gives 0 pages.
			        int pageCount = itemCount / response.PageSize;
			        if (itemCount % response.PageSize > 0)
						pageCount++;

			        response.TotalPageCount = pageCount;
		        });

	        return response;
        }
    }
}
