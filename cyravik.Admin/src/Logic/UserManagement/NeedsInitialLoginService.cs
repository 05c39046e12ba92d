/*
 * Reports BusinessUserManagement.NeedsInitialLogin as the response Result for GET and POST alike,
 * deriving from dvAdminBaseService like the login and password-change services rather than from
 * the session-secured base.
 */
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.UserManagement;
using cyravik.Admin.Logic.UserManagement;
using cyravik.AdminContract.Dto;

namespace cyravik.Admin.Logic.UserManagement
{
    public class NeedsInitialLoginService : dvAdminBaseService
    {
        public object Get(NeedsInitialLogin request)
        {
            return Post(request);
        }

        public object Post(NeedsInitialLogin request)
        {
            NeedsInitialLoginResponse response = new NeedsInitialLoginResponse()
            {
                Result = new BusinessUserManagement().NeedsInitialLogin
            };
            return response;
        }
    }
}
