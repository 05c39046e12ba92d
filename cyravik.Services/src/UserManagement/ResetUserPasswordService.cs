using cyravik.Contract.Common;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Data;

namespace cyravik.Services.UserManagement
{
    /// <summary>
    /// Full control over users and groups
    /// </summary>
    [CanHaveAdminRights]
    public class ResetUserPasswordService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Resets the user password.
        /// It can only be executed by users with user or complete admin rights.
        /// The Extended Attribute "Exchangepassword" is set to force the user to change the password at the next login.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public object Post(ResetUserPassword request)
        {
            // Returns an empty response when it succeeds. Any failure shows up as an exception
            // thrown from ResetUserPassword.
            ResetUserPasswordResponse response = new ResetUserPasswordResponse();
            // The whole reset runs in a single unit of work at ReadUncommitted isolation.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.UserFunctions.ResetUserPassword(request.UserId);
            }, IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
