using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Configuration
{
    [NeedsAdminRights]
    public class Admin_DeleteObjecttypeService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Returns an empty response. Any failure in the delete surfaces through the unit of work,
        /// not through the response.
        /// </summary>
        public object Post(Admin_DeleteObjecttype request)
        {
            var response = new Admin_DeleteObjecttypeResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (session, business) =>
                {
                    business.ObjectTypes.DeleteObjectType(request.ObjectTypeId);
                });

            return response;
        }
    }
}
