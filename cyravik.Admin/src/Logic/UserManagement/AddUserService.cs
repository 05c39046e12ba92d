/*
 * Handles AddUser by passing the request unchanged to BusinessUserManagement.AddUser and returning
 * that call's result as Success in a new AddUserResponse.
 */
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.UserManagement;
using cyravik.Admin.Logic.UserManagement;

namespace cyravik.Admin.Logic.UserManagement
{
    public class AddUserService : dvAdminBaseSessionSecuredService
    {
        public object Post(AddUser request)
        {
            AddUserResponse response = new AddUserResponse();
            response.Success = new BusinessUserManagement().AddUser(request);
            return response;
        }
    }
}
