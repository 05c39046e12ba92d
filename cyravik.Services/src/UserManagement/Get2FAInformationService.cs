/*
 * Returns the fields a client must fill in for a pending two-factor challenge, looked up by the
 * token that registration produced. GET requests are handled by the POST handler. An unknown token
 * surfaces as the rejection exception thrown by BusinessTwoFactorAuthentication.
 */
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;

using ServiceStack;
namespace cyravik.Services.UserManagement
{
    public class Get2FAInformationService : dvBaseService
    {
        #region Get
        public object Get(Get2FAInformation request)
        {
            return Post(request);
        }
        #endregion Get

        #region POST
        public object Post(Get2FAInformation request)
        {
            Get2FAInformationResponse response = new Get2FAInformationResponse();

            UnitOfWorkHelpers.Run(UnitOfWork, _session =>
            {
                // No active session is passed, because the challenge is found by its token alone.
                BusinessTwoFactorAuthentication busTfa = new BusinessTwoFactorAuthentication(_session, null);

                response.Information = busTfa.Get2FAInformation(request.TwoFactorToken);
            });

            return response;
        }
        #endregion Post
    }
}
