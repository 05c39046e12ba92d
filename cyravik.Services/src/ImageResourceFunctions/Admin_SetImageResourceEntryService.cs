/*
 * Handles a POST that sets the entry record of a named image resource (image type, MIME type and
 * description) through BusinessImageResources in a read-uncommitted unit of work. The resulting
 * entity is returned mapped to its DTO.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.ImageResources;
using cyravik.Services.Common;
using NHibernate;
using ServiceStack;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using System.Data;

namespace cyravik.Services.ImageResourceFunctions
{
    [NeedsAdminRights]
    public class Admin_SetImageResourceEntryService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetImageResourceEntry request)
        {
            // Execute Service
            Admin_SetImageResourceEntryResponse response = new Admin_SetImageResourceEntryResponse();
            UnitOfWorkHelpers.Run(
                UnitOfWork, 
                (ISession _session) =>
                    {
                        BusinessImageResources bs = new BusinessImageResources(_session, ActiveUserSession);
                        Imageresources imageResource = bs.SetImageResourceEntry(request.Name, request.Imagetype, request.Mimetype, request.Description);
                        // The mapping happens inside the lambda, so response.ImageResource is
                        // filled only when SetImageResourceEntry returns and otherwise keeps its
                        // default.
                        response.ImageResource = StaticObjects.AutoMapperInstance.Map<Imageresources, dtoImageresources>(imageResource);
                    },
                IsolationLevel.ReadUncommitted);
             
            return response;
        }
    }
}
