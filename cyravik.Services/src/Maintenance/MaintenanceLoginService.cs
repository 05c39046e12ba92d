/*
 * Logs a maintenance user in and, when a maintenance session comes back, saves a ServiceStack
 * session keyed by that session's GUID for 20 minutes. The response always carries the database
 * manager state and the maintenance-mode setting, even when no session is returned.
 */
using ServiceStack;
using ServiceStack.Auth;
using System;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.ServerEvents;
using cyravik.Services.Common;

namespace cyravik.Services.Maintenance
{
    public class MaintenanceLoginService : dvMaintenanceService
    {
        public object Post(MaintenanceLogin request)
        {
            MaintenanceLoginResponse response = new MaintenanceLoginResponse();
            // The request's culture is passed to the login logic as a string.
            response.MaintenanceSession = new BusinessMaintenanceUserManagement().LoginMaintenanceUser(request.Username, request.Password, Culture.ToString());
            response.DatabaseManagerStatus = StaticObjects.GlobalDatabaseManager.OperationState;
            response.ServerIsInMaintenanceMode = StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode;

            // No ServiceStack session is saved when the login returns no maintenance session.
            if (response.MaintenanceSession != null)
            {
                IAuthSession session = new ServiceStackMaintenanceUserSession
                {
                    UserName = response.MaintenanceSession.SessionGuid.ToString(),
                    UserAuthId = response.MaintenanceSession.SessionGuid.ToString(),
                    DisplayName = request.Username,
                    IsAuthenticated = true //ServiceStack authentication status
                };

                int SessionTimeout = 20; //Minutes

                // The session expires after SessionTimeout minutes.
                this.SaveSession(session, TimeSpan.FromMinutes(SessionTimeout));
            }

            return response;
        }
    }
}
