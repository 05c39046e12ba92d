/*
 * Ends the caller's session: the business layer logs out the active session id first, then
 * RemoveSession drops the service-side session; GET and POST behave the same.
 */
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.UserManagement;
using cyravik.Admin.Logic.UserManagement;

namespace cyravik.Admin.Logic.UserManagement
{
    public class UserLogoutService : dvAdminBaseSessionSecuredService
    {
        public object Get(UserLogout request)
        {
            return Post(request);
        }

        public object Post(UserLogout request)
        {
            UserLogoutResponse response = new UserLogoutResponse();
            // Success reflects only the business-layer logout result.
            response.Success = new BusinessUserManagement().UserLogout(ActiveUserSession.SessionId);
            this.RemoveSession();
            return response;
        }
    }
}
