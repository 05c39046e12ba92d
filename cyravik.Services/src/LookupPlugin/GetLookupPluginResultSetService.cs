using cyravik.Contract.Common;
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Collections.Generic;
using System.Data;

namespace cyravik.Services.LookupPlugin
{
    /// <summary>
    /// Runs a query against a configured lookup plugin of the session's system and returns one
    /// page of its rows together with the plugin's column data.
    /// </summary>
    [SupportsRequestContext()]
    public class GetLookupPluginResultSetService : dvBaseSessionSecuredService
    {
        public object Get(GetLookupPluginResultSet request)
        {
            return Post(request);
        }

        public object Post(GetLookupPluginResultSet request)
        {
            GetLookupPluginResultSetResponse response = new GetLookupPluginResultSetResponse();

            // Page sizes outside 1 to 1000 fall back to 200, as for the search result sets.
            if (request.PageSize < 1 || request.PageSize > 1000) request.PageSize = 200;
            response.PageSize = request.PageSize;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                int totalCount = 0;
                IList<dvObjectProperty> columns;
                response.ResultList = _business.LookupPluginManagement.GetLookupPluginResultSet(request, out columns, out totalCount);
                response.Columns = columns;

                response.TotalItemCount = totalCount;
                int totalPage = totalCount / response.PageSize;
                if (totalCount % response.PageSize > 0) totalPage++;
                response.TotalPageCount = totalPage;
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
