/*
 * Authenticates a user through BusinessUserManagement.UserLogin, saves the returned session for
 * the service, and sends its id back both in the response body and as an HttpOnly, Secure
 * Sessionguid cookie.
 */
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.UserManagement;
using cyravik.AdminContract.Dto;
using System.Net;
using cyravik.Admin.Logic.UserManagement;
using cyravik.Admin.Exceptions;

namespace cyravik.Admin.Logic.UserManagement
{
    public class UserLoginService : dvAdminBaseService
    {
        public object Post(UserLogin request)
        {
            AdminUserSession session = null;
            UserLoginResponse response = new UserLoginResponse();
            
            session = new BusinessUserManagement().UserLogin(request);

            if (session == null)
            {
                // A failed login surfaces as InvalidUserLoginException rather than a response, so
                // no session is saved and no cookie is set.
                throw new InvalidUserLoginException();
            }

            // The user name is taken from the request, not from the session object.
            response.UserSession = new dtoUserSession()
            {
                SessionId = session.SessionId,
                UserName = request.UserName
            };

            this.SaveSession(session);

            string cookieLocation = "/" + Program.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/";

            Cookie UIsessionCookie = new Cookie("Sessionguid", response.UserSession.SessionId, cookieLocation)
            {
                HttpOnly = true,
                Secure = true
            };

            Response.SetCookie(UIsessionCookie);

            return response;
        }
    }
}
