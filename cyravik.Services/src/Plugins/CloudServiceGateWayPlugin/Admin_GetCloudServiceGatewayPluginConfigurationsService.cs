/*
 * Lists cloud service gateway plugin configurations for admins. It can filter them by registered
 * system, maps them to DTOs, and fills in each DTO's system alias, system name and plugin
 * description. Get delegates to Post, so both verbs behave the same. If filling in an item fails,
 * a warning is logged and that item is returned with those fields unset; the rest of the list is
 * unaffected.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.CloudServiceGatewayPlugin;
using cyravik.Services.Common;
using cyravik.Services.Plugins.CloudServiceGatewayPlugin;
using cyravik.Services.RequestFilters;
using cyravik.Services.Resources;
using System.Data;
using System.Linq;
using System;
using System.Collections.Generic;
using cyravik.Data.Dal;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Services.Plugins.LookupPlugin;
using ServiceStack;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;


namespace cyravik.Services.Plugins.CloudServiceGatewayPlugin
{
    [NeedsAdminRights]
    public class Admin_GetCloudServiceGatewayPluginConfigurationsService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetCloudServiceGatewayPluginConfigurations request)
        {
            return Post(request);
        }

        public object Post(Admin_GetCloudServiceGatewayPluginConfigurations request)
        {
            // These are declared outside the loop and reassigned for every configuration, so
            // nothing from one item carries into the next once its lookups succeed.
            Registeredsystems system = null;
            CloudServiceGatewayPluginInfoAttribute pluginInfo = null;
            Admin_GetCloudServiceGatewayPluginConfigurationsResponse response = new Admin_GetCloudServiceGatewayPluginConfigurationsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // A RegisteredSystem of zero or less disables the filter. For example, 0 returns
                // every configuration, while 5 returns only those whose Systemreference is 5.
                List<Cloudservicegatewaypluginconfiguration> pluginConfigurations = _business.CloudServiceGatewayPluginManagement.AllCloudServiceGatewayPluginConfigurations.Where(x => request.RegisteredSystem <= 0 ||
                    x.Systemreference == request.RegisteredSystem).ToList();

                response.ResultList = StaticObjects.AutoMapperInstance.Map<List<dtoCloudservicegatewaypluginconfiguration>>(pluginConfigurations);

                // Enrichment works on the mapped DTOs, not on the loaded entities, so only the
                // response carries the extra fields.
                foreach (var pluginConfiguration in response.ResultList)
                {
                    // Both lookups run before any of the three assignments. A failure in either
                    // one leaves all three fields unset for that item, never just some of them.
                    try
                    {
                        system = _session.Get<Registeredsystems>(pluginConfiguration.Systemreference);
                        // The plugin type table is keyed by upper-cased class name, so the stored
                        // class is upper-cased to match it.
                        pluginInfo = StaticObjects.CloudServiceGatewayPluginTypes[pluginConfiguration.Cloudservicegatewaypluginclass.ToUpper()].CloudServiceGatewayPluginInfo;

                        pluginConfiguration.Systemalias = system.Systemalias;
                        pluginConfiguration.Systemname = system.Systemname;
                        pluginConfiguration.Cloudservicegatewayplugindescription = pluginInfo.CloudServiceGatewayPluginDescription;
                    }
                    catch (Exception)
                    {
                        _log.WarnFormat("Could not set information for CloudServiceGatewayPluginConfiguration {0}", pluginConfiguration.Cloudservicegatewaypluginclass.ToUpper());
                    }
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
