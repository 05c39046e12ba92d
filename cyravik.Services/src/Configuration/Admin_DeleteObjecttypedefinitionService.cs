/*
 * Handles an admin-only request to delete one object type definition, identified by the id in the
 * request. The delete runs inside a UnitOfWorkHelpers.RunBusiness call, and the caller gets back
 * an empty response object.
 */
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Configuration
{
    [NeedsAdminRights]
    public class Admin_DeleteObjecttypedefinitionService : dvBaseSessionSecuredService
    {
        public object Post(Admin_DeleteObjecttypedefinition request)
        {
            var response = new Admin_DeleteObjecttypedefinitionResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (session, business) =>
                {

                    // Only the id is passed on, so any other request fields are not used here.
                    business.ObjecttypeDefinition.DeleteObjectTypeDefinition(request.ObjectTypeDefinitionId);

                });

            return response;
        }
    }



}
