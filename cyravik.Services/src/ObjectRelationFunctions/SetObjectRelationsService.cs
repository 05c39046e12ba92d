/*
 * Creates or updates relations from one source object to the listed objects by passing the ids and
 * link comment to SetObjectRelations in a read-uncommitted unit of work, then returns an empty
 * response.
 */
using cyravik.Contract.Operations.ObjectRelations;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.ObjectRelationFunctions
{
    [SupportsRequestContext]
    public class SetObjectRelationsService : dvBaseSessionSecuredService
    {
        public object Post(SetObjectRelations request)
        {
            SetObjectRelationsResponse response = new SetObjectRelationsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
            _business.ObjectRelationFunctions.SetObjectRelations(request.SourceObjectId, request.RelatedObjectIds, request.LinkComment);
            },
            System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
