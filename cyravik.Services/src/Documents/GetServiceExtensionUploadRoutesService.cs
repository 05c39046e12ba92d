/*
 * Lists the upload routes that the service extension plugin management offers, for GET and POST
 * alike. The lookup runs as one read-uncommitted unit of work. The response object is created
 * before that work, so whatever route list the business layer gives, null included, is returned as
 * is.
 */
using System.Data;

#region Using Directives

using cyravik.Contract.Operations.ServiceExtensionPlugin;
using cyravik.Services.Common;

#endregion
namespace cyravik.Services.Documents
{
    public class GetServiceExtensionUploadRoutesService : dvBaseSessionSecuredService
    {
        

        public object Get(GetServiceExtensionUploadRoutes request)
        {
            return Post(request);
        }

        public object Post(GetServiceExtensionUploadRoutes request)
        {
            GetServiceExtensionUploadRoutesResponse response = new GetServiceExtensionUploadRoutesResponse();

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                response.RouteList = _business.ServiceExtensionPluginManagement.GetUploadRoutes();

            }, IsolationLevel.ReadUncommitted);


            return response;
        }

     

    }
}
