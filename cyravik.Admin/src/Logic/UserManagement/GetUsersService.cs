/*
 * Returns the user list from BusinessUserManagement.GetUsers wrapped in a GetUsersResponse; GET
 * requests are routed to the same Post handler, so both verbs behave identically.
 */
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.UserManagement;
using cyravik.Admin.Logic.UserManagement;

namespace cyravik.Admin.Logic.UserManagement
{
    public class GetUsersService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetUsers request)
        {
            return Post(request);
        }

        public object Post(GetUsers request)
        {
            GetUsersResponse response = new GetUsersResponse();
            response.UserList = new BusinessUserManagement().GetUsers();
            return response;
        }
    }
}
