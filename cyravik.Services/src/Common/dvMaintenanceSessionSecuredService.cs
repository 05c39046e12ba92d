/*
 * Base for maintenance services that read the maintenance user session from the request items.
 */
using cyravik.AdminContract.Operations.Maintenance;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using cyravik.Services.RequestFilters;
using ServiceStack;
using ServiceStack.Text;
using ServiceStack.VirtualPath;
using System.Security;

namespace cyravik.Services.Common
{
    [NeedsDvMaintenanceSession]
    public abstract class dvMaintenanceSessionSecuredService : dvMaintenanceService
    {
        protected dtoMaintenanceusersession MaintenanceSession
        {
            // Relies on the session having been stored under this key earlier in the request. A
            // value of another type there fails the cast.
            get { return (dtoMaintenanceusersession)this.Request.Items["ITEM_USERSESSION"]; }
        }

    }
}
