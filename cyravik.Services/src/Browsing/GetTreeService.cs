/*
 * Serves GetTree over both GET and POST, reading the tree objects through the business layer in a
 * read-only, read-uncommitted unit of work. It maps them to DTOs and adds paging totals.
 */
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using System.Collections.Generic;
using System.Data;

namespace cyravik.Services.Browsing
{
	using Contract.Dto;
	using Contract.Operations.Browsing;
	using Data.Dal;
	[SupportsRequestContext]
	public class GetTreeService : dvBaseSessionSecuredService
	{
		public object Get(GetTree request)
		{
			return Post(request);
		}

        public object Post(GetTree request)
        {
            GetTreeResponse response = new GetTreeResponse();
            // The page size is fixed at 1000; the request cannot change it.
            response.PageSize = 1000;

			UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate (ISession _session, BusinessConnector _business)
			{
				// Set before GetTree, so the browsing call runs in read-only mode.
				_business.Browsing.IsReadOnly = true;

				int totalCount = 0;
				IList<Objects> result = _business.Browsing.GetTree(request, out totalCount);

				response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(result);
				response.TotalItemCount = totalCount;
				// Integer division rounded up: 2500 items give 2 pages plus 1 for the remainder,
				// so 3; 0 items give 0.
				int totalPageCount = totalCount / response.PageSize;
				if ((totalCount % response.PageSize) > 0) totalPageCount++;
				response.TotalPageCount = totalPageCount;
			}, IsolationLevel.ReadUncommitted);

			return response;
		}
    }
}
