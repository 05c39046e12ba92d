/*
 * Runs a quick search over the workspace object types the caller may access and returns one page
 * of the merged, sorted results, along with item and page totals.
 */
using System.Data;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using NHibernate;
using cyravik.Services.Common;
using AutoMapper;

namespace cyravik.Services.MyWorkspaceFunctions
{
	public class GetMyWorkspaceQuicksearchResultsService : dvBaseSessionSecuredService
	{
		public object Get(GetMyWorkspaceQuicksearchResults request) { return Post(request); }
		public object Post(GetMyWorkspaceQuicksearchResults request)
		{
			GetMyWorkspaceQuicksearchResultsResponse response = new GetMyWorkspaceQuicksearchResultsResponse();
			// A page size outside 1..1000 falls back to 200, and the response reports the size
			// actually used.
			if (request.PageSize < 1 || request.PageSize > 1000) request.PageSize = 200;
			response.PageSize = request.PageSize;

			UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
			{
				int totalItemCount = 0;
				var results = _business.MyWorkspace.GetMyWorkspaceQuicksearchResults(request.SearchTerm, request.PageSize, request.PageNumber, request.ResultSortConditions, out totalItemCount);
				response.TotalItemCount = totalItemCount;
				// This is ceiling division: 450 items at a page size of 200 give 2 full pages plus
				// 50 left over, so 3 pages. TotalItemCount adds up each type's search count, so it
				// can be larger than the merged list, which holds at most 50 hits per type.
				int pageCount = totalItemCount / response.PageSize;
				if (totalItemCount % response.PageSize > 0) pageCount++;
				response.TotalPageCount = pageCount;
				response.ResultList = StaticObjects.AutoMapperInstance.Map<System.Collections.Generic.IList<Data.Dal.Objects>, System.Collections.Generic.IList<Contract.Dto.dtoObjectsBase>>(results);
			}, IsolationLevel.ReadUncommitted);

			return response;
		}
	}
}
