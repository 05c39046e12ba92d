/*
 * Handles an admin request to delete an image resource entry by name. The name goes to
 * BusinessImageResources inside a unit of work run at read-uncommitted isolation, and an empty
 * response is returned once that work finishes without throwing.
 */
using cyravik.Contract.Operations.ImageResources;
using cyravik.Services.Common;
using ServiceStack;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using NHibernate;
using System.Data;

namespace cyravik.Services.ImageResourceFunctions
{
    [NeedsAdminRights]
    public class Admin_DeleteImageResourceEntryService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Needs admin rights. An empty or unknown name raises a localized
        /// InvalidImageResourceException inside the unit of work.
        /// </summary>
        public object Post(Admin_DeleteImageResourceEntry request)
        {
            // Execute Service
            Admin_DeleteImageResourceEntryResponse response = new Admin_DeleteImageResourceEntryResponse();
            UnitOfWorkHelpers.Run(
                UnitOfWork, 
                (ISession _session) =>
                    {
                        // The business object uses the unit of work's session, so the delete is
                        // committed or rolled back together with that work.
                        BusinessImageResources bs = new BusinessImageResources(_session, ActiveUserSession);
                        bs.DeleteImageResourceEntry(request.Name);
                    },
                IsolationLevel.ReadUncommitted);

            // No field of the response is set, so a caller learns of success only from the absence
            // of an error.
            return response;
        }
    }
}
