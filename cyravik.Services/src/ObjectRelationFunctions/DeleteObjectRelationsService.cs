/*
 * Removes relations from one source object to the listed related objects by passing the request's
 * ids to DeleteObjectRelations inside a read-uncommitted unit of work, then returns an empty
 * response.
 */
using cyravik.Contract.Operations.ObjectRelations;
using cyravik.Services.Common;
using cyravik.Services.History;
using cyravik.Services.RequestFilters;
using NHibernate;

namespace cyravik.Services.ObjectRelationFunctions
{
    [SupportsRequestContext]
    public class DeleteObjectRelationsService : dvBaseSessionSecuredService
    {
        public object Post(DeleteObjectRelations request)
        {
            DeleteObjectRelationsResponse response = new DeleteObjectRelationsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
            // All access and system-reference checks happen inside this business call.
            _business.ObjectRelationFunctions.DeleteObjectRelations(request.SourceObjectId, request.RelatedObjectIds);
            },
            System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
