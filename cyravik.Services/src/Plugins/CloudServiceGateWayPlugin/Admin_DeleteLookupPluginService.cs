/*
 * Deletes cloud service gateway plugin configurations for an admin request by passing the
 * requested ids to the business layer inside a unit of work. It then returns an empty response
 * object.
 */
using cyravik.Contract.Operations.CloudServiceGatewayPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using cyravik.Services.Resources;
using ServiceStack;
using System.Data;

namespace cyravik.Services.Plugins.CloudServiceGatewayPlugin
{
    [NeedsAdminRights]
    public class Admin_DeleteLookupPluginService : dvBaseSessionSecuredService
    {
        public object Post(Admin_DeleteCloudServiceGatewayPluginConfiguration request)
        {
            var response = new Admin_DeleteCloudServiceGatewayPluginConfigurationResponse();

            // The delete runs through RunBusiness with ReadUncommitted isolation. No response
            // field is set from its outcome.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.CloudServiceGatewayPluginManagement.DeleteCloudServiceGatewayPluginConfiguration(request.CloudServiceGatewayPluginConfigurationIds);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
