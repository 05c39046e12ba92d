/*
 * Handles a POST that stores an uploaded file as the content of one slot of a named image
 * resource. The uploaded stream is passed to BusinessImageResources inside a read-uncommitted unit
 * of work, and the response carries no data.
 */
using cyravik.Contract.Operations.ImageResources;
using cyravik.Services.Common;
using ServiceStack;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using NHibernate;
using System.Data;
using ServiceStack.Web;

namespace cyravik.Services.ImageResourceFunctions
{
    [NeedsAdminRights]
    public class Admin_SetImageResourceContentService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetImageResourceContent request)
        {
            // Execute Service
            Admin_SetImageResourceContentResponse response = new Admin_SetImageResourceContentResponse();

            // File check
            if(base.Request.Files.Length == 0) return response;
            // Only the first uploaded file is used and any further files are ignored. With no file
            // at all, the empty response has already been returned without opening a unit of work.
            IHttpFile uploadFile = base.Request.Files[0];

            UnitOfWorkHelpers.Run(
                UnitOfWork, 
                (ISession _session) =>
                    {
                        BusinessImageResources bs = new BusinessImageResources(_session, ActiveUserSession);
                        bs.SetImageResourceContent(request.Name, request.ResourceToSet, uploadFile.InputStream);
                    },
                IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
