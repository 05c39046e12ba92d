/*
 * Handles RemoveUser by passing the request to BusinessUserManagement.RemoveUser and returning
 * that call's result as Success in a new RemoveUserResponse.
 */
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.UserManagement;
using cyravik.Admin.Logic.UserManagement;

namespace cyravik.Admin.Logic.UserManagement
{
    public class RemoveUserService : dvAdminBaseSessionSecuredService
    {
        public object Post(RemoveUser request)
        {
            RemoveUserResponse response = new RemoveUserResponse();
            response.Success = new BusinessUserManagement().RemoveUser(request);
            return response;
        }
    }
}
