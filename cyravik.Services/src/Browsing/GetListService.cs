/*
 * Returns one page of browsing list objects the same way as the history list service, but runs its
 * unit of work at ReadUncommitted isolation, so the read can see rows of uncommitted transactions.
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
	/// Web service hosted by ServiceStack for called operation 'GetList'
	/// </summary>
	public class GetListService : dvBaseSessionSecuredService
	{
		public object Get(GetList request)
		{
			return Post(request);
		}

		public object Post(GetList request)
		{
			GetListResponse response = new GetListResponse();
			// Out-of-range sizes fall back to 200 before the query runs, since the changed request
			// is what the business layer receives.
			if (request.PageSize < 1 || request.PageSize > 1000)
				request.PageSize = 200;

			response.PageSize = request.PageSize;
			UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate(ISession _session, BusinessConnector _business)
			{
				_business.Browsing.IsReadOnly = true;
				int itemCount = 0;
				IList<Objects> resultList = _business.Browsing.GetList(request, out itemCount);
				response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(resultList);
				response.TotalItemCount = itemCount;
				// Rounds up: 201 items at 200 per page yields 1 remainder 1, so 2 pages.
				int pageCount = itemCount / response.PageSize;
				if (itemCount % response.PageSize > 0)
					pageCount++;

				response.TotalPageCount = pageCount;
			}, System.Data.IsolationLevel.ReadUncommitted);

			return response;

		}

    }
}
