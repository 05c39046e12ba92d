/*
 * Handles a POST that copies image resource content of the named resource from the CopyFrom slot
 * to the CopyTo slot. The work is handed to BusinessImageResources inside UnitOfWorkHelpers.Run
 * with read-uncommitted isolation. The response carries no data, so success is shown only by no
 * exception escaping.
 */
using cyravik.Contract.Operations.ImageResources;
using cyravik.Services.Common;
using NHibernate;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using System.Data;

namespace cyravik.Services.ImageResourceFunctions
{
    [NeedsAdminRights]
    public class Admin_CopyImageResourceContentService : dvBaseSessionSecuredService
    {
        public object Post(Admin_CopyImageResourceContent request)
        {
            // Execute Service
            Admin_CopyImageResourceContentResponse response = new Admin_CopyImageResourceContentResponse();
            UnitOfWorkHelpers.Run(
                UnitOfWork, 
                (ISession _session) =>
                    {
                        BusinessImageResources bs = new BusinessImageResources(_session, ActiveUserSession);
                        bs.CopyImageResourceContent(request.Name, request.CopyFrom, request.CopyTo);
                    },
                IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
