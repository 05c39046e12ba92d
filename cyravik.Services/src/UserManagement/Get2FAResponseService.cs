/*
 * Completes a two-factor login: the business layer validates the submitted two-factor and request
 * tokens and returns a response object, which is passed back unchanged unless it is a login
 * response. For a login response the session GUID is set as an HttpOnly, Secure cookie, and any
 * reactivation token is moved from the body into cookies.
 */
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using ServiceStack;
using System.Net;

namespace cyravik.Services.UserManagement
{
    public class Get2FAResponseService : dvBaseService
    {
        public object Get(Get2FAResponseRequest request)
        {
            return Post(request);
        }
        
        public object Post(Get2FAResponseRequest request)
        {
            object response = null;

            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                // Runs without an active user session; the class also derives from dvBaseService
                // rather than the session-secured base used by the other services here.
                var business = new BusinessTwoFactorAuthentication(_session, activeUserSession: null);

                response = business.GetValidatedResponse(request.TwoFactorToken, request.RequestToken);

                if (response is Contract.Operations.UserManagement.UserLoginResponse)
                {
                    var loginResponse = (Contract.Operations.UserManagement.UserLoginResponse)response;
                    
                    //Set session cookie
                    string cookiePath = $"/{StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName}/";
                    // The path is scoped to /alias/, so the browser sends the cookie only for URLs
                    // under that alias.
                    var sessionCookie = new Cookie("Sessionguid", loginResponse.Usersession.Sessionguid, cookiePath)
                    {
                        HttpOnly = true
                        ,Secure = true
                    };
                    base.Response.SetCookie(sessionCookie);

                    //Set reactivation cookie
                    if (string.IsNullOrEmpty(loginResponse.Usersession.ReactivationToken) == false)
                    {
                        ReactivationCookieHelper.SetReactivationCookies(base.Response, loginResponse.Usersession.Systemreference, loginResponse.Usersession.ReactivationToken, loginResponse.Usersession.Expires);
                        //remove returned token (will be avaliable as cookie)
                        loginResponse.Usersession.ReactivationToken = null;
                    }

                }

            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
