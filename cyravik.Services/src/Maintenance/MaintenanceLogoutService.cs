/*
 * Ends the maintenance session whose guid the request carries. An unknown guid leaves the shared
 * session as it is, and the response is empty either way.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
using ServiceStack;

namespace cyravik.Services.Maintenance
{
    public class MaintenanceLogoutService : dvMaintenanceSessionSecuredService
    {
        public object Post(MaintenanceLogout request)
        {
            var response = new MaintenanceLogoutResponse();
            var accessor = new BusinessMaintenanceUserManagement();
            accessor.LogoutMaintenanceUser(request.SessionGuid);
            return response;
        }
    }
}
