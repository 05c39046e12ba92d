/*
 * Changes a user's password through BusinessUserManagement and, when that call yields a session,
 * saves it for this service and issues its id to the client as a Sessionguid cookie, so the caller
 * leaves with an active session.
 */
using ServiceStack;
using cyravik.Admin.Common;
using cyravik.AdminContract.Operations.UserManagement;
using System.Net;
using cyravik.Admin.Logic.UserManagement;
using cyravik.AdminContract.Dto;
using System;

namespace cyravik.Admin.Logic.UserManagement
{
    public class ChangePasswordService : dvAdminBaseService
    {
        public Object Post(ChangePassword request)
        {
            ChangePasswordResponse response = new ChangePasswordResponse();

            var uiMgmt = new BusinessUserManagement();

            var session = uiMgmt.ChangePassword(request);

            // A null session means the change was refused, and the call ends here before anything
            // is saved or any cookie is set.
            if (session == null)
            {
                return new System.UnauthorizedAccessException();
            }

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
