/*
 * Refreshes the caller's current session through BusinessUserManagement and re-sends its id as the
 * Sessionguid cookie, returning the session id and user name; GET and POST run the same code.
 */
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.UserManagement;
using cyravik.Admin.Logic.UserManagement;
using System.Net;
using cyravik.AdminContract.Dto;

namespace cyravik.Admin.Logic.UserManagement
{
    public class RefreshSessionService : dvAdminBaseSessionSecuredService
    {
        public object Get(RefreshSession request)
        {
            return Post(request);
        }

        public object Post(RefreshSession request)
        {
            RefreshSessionResponse response = new RefreshSessionResponse();

            // The business-layer refresh runs only when IsAuthenticated is true, while the
            // response and cookie below are built from ActiveUserSession either way.
            if (IsAuthenticated)
            {
                new BusinessUserManagement().RefreshUserSession(ActiveUserSession.SessionId);
            }

            AdminUserSession currentSession = (AdminUserSession)GetSession(false);

            response.UserSession = new dtoUserSession()
            {
                SessionId = ActiveUserSession.SessionId,
                UserName = ActiveUserSession.UserName
            };

            // The cookie path is the HTTPS alias wrapped in slashes, so an alias of admin gives
            // /admin/, the same path the login service uses.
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
