/*
 * Returns every object in the caller's workspace that the caller may see, sorted by the request's
 * conditions and mapped to base DTOs.
 */
using System.Data;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;

namespace cyravik.Services.MyWorkspaceFunctions
{
    public class GetMyWorkspaceService : dvBaseSessionSecuredService
    {
        public object Get(GetMyWorkspace request) { return Post(request); }
        public object Post(GetMyWorkspace request)
        {
            GetMyWorkspaceResponse response = new GetMyWorkspaceResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {

                // The workspace is always the active session user's own. Only objects with
                // ShowObjectEntry rights are kept, and zero is passed for both paging values.
                var results = _business.MyWorkspace.GetMyWorkspace(request.ResultSortConditions);
                response.ResultList = StaticObjects.AutoMapperInstance.Map<System.Collections.Generic.IList<Data.Dal.Objects>, System.Collections.Generic.IList<Contract.Dto.dtoObjectsBase>>(results);
            }, IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
