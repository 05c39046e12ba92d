/*
 * Keeps a single maintenance session in a static field shared by every instance. A login therefore
 * replaces whatever session existed, and any caller holding its guid can refresh or end it.
 * Logging out resets the guid to Guid.Empty, which the refresh and logout checks treat as no
 * session.
 */
using log4net;
using System;
using cyravik.Contract.Dto;
using cyravik.Services.Common;
using cyravik.Contract.Common;
using cyravik.Services.Helper;
using cyravik.Data.Dal;

namespace cyravik.Services.Maintenance
{
    internal class BusinessMaintenanceUserManagement
    {
        /// <summary>
        /// Static, so there is one session per process. The constructor creates it only on first
        /// use and never replaces a live session.
        /// </summary>
        private static dtoMaintenanceusersession _userSession;
        protected ILog _log = LogManager.GetLogger("cyravik.Server.MaintenanceAPI");

        internal BusinessMaintenanceUserManagement() {
            if (_userSession == null)
            {
                _userSession = new dtoMaintenanceusersession();
            }
        }

        public dtoMaintenanceusersession RefreshMaintenanceSession(Guid sessionGuid)
        {
            // Guid.Empty never matches, so before any login or after a logout every refresh
            // returns null. A match updates LastAccessAt and returns the shared session.
            if (_userSession.SessionGuid != Guid.Empty && _userSession.SessionGuid == sessionGuid)
            {
                _userSession.LastAccessAt = DateTime.Now;
                return _userSession;
            }
            return null;
        }

        public dtoMaintenanceusersession LoginMaintenanceUser(string username, string password, string uiCulture)
        {
            // Only the user name ADMINISTRATOR, in any letter case, together with the configured
            // maintenance password is accepted. Any other input throws with a message localized to
            // uiCulture.
            if (!string.IsNullOrWhiteSpace(username) && username.ToUpper() == "ADMINISTRATOR" && !string.IsNullOrWhiteSpace(password) && password == StaticObjects.CurrentSettings.CurrentBaseSettings.MaintenancePassword)
            {
                _userSession = new dtoMaintenanceusersession()
                {
                    SessionGuid = Guid.NewGuid(),
                    LastAccessAt = DateTime.Now,
                    UiCulture = uiCulture,
                    StartedAt = DateTime.Now,
                };
            }
            else
            {
                var serverMessage = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = uiCulture },
                    "UserLogin", "UserLogin_MaintenanceLoginException");

                throw new Contract.Exceptions.InvalidUserLoginException("", serverMessage);
            }
            return _userSession;
        }

        public dtoMaintenanceusersession LogoutMaintenanceUser(Guid sessionGuid)
        {
            // A wrong or empty guid changes nothing, and the current session is returned
            // unchanged.
            if (_userSession.SessionGuid != Guid.Empty && sessionGuid == _userSession.SessionGuid)
            {
                _userSession = new dtoMaintenanceusersession()
                {
                    SessionGuid = Guid.Empty,
                    LastAccessAt = DateTime.MinValue,
                    UiCulture = System.Globalization.CultureInfo.CurrentUICulture.ToString(),
                    StartedAt = DateTime.MinValue,
                };
            }

            return _userSession;
        }
    }
}
