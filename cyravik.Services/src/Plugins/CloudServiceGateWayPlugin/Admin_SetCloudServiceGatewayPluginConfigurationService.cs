/*
 * Saves a cloud service gateway plugin configuration for an admin. It maps the incoming DTO to a
 * data entity and hands it, together with the request's property list, to the business layer
 * inside a unit of work. It returns an empty response.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.CloudServiceGatewayPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using cyravik.Services.Resources;
using NHibernate;
using System.Data;
using cyravik.Data.Dal;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Services.Plugins.LookupPlugin;
using ServiceStack;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;

namespace cyravik.Services.Plugins.CloudServiceGatewayPlugin
{
    [NeedsAdminRights]
    public class Admin_SetCloudServiceGatewayPluginConfigurationService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetCloudServiceGatewayPluginConfiguration request)
        {
            Admin_SetCloudServiceGatewayPluginConfigurationResponse response = new Admin_SetCloudServiceGatewayPluginConfigurationResponse();
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // AutoMapper builds a new entity from the DTO. Any insert-or-update decision is
                // left to SetCloudServiceGatewayPluginConfiguration.
                var pluginConfiguration = StaticObjects.AutoMapperInstance.Map<cyravik.Data.Dal.Cloudservicegatewaypluginconfiguration>(request.CloudServiceGatewayPluginConfiguration);

                _business.CloudServiceGatewayPluginManagement.SetCloudServiceGatewayPluginConfiguration(pluginConfiguration, request.ConfigurationPropertyList);

            }, IsolationLevel.ReadUncommitted);

            // The response carries no data from the save.
            return response;
        }
    }
}
