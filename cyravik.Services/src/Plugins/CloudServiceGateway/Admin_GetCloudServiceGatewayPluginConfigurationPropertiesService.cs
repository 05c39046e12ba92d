/*
 * Returns the configuration property list for a cloud service gateway plugin, for admins. If a
 * plugin name is given, the stored configuration with that name for the chosen system is
 * deserialized and its values returned. Otherwise, if a known plugin class is given, the business
 * layer's empty configuration for that class is returned. Get delegates to Post.
 */
using cyravik.Contract.Operations.CloudServiceGatewayPlugin;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Services.Common;
using cyravik.Services.Plugins.CloudServiceGatewayPlugin;
using cyravik.Services.RequestFilters;
using cyravik.Services.Resources;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Messaging;

namespace cyravik.Services.Plugins.CloudServiceGateway
{
    [NeedsAdminRights]
    public class Admin_GetCloudServiceGatewayPluginConfigurationPropertiesService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetCloudServiceGatewayPluginConfigurationProperties request)
        {
            return Post(request);
        }

        public object Post(Admin_GetCloudServiceGatewayPluginConfigurationProperties request)
        {
            Admin_GetCloudServiceGatewayPluginConfigurationPropertiesResponse response = new Admin_GetCloudServiceGatewayPluginConfigurationPropertiesResponse();
            // The list stays null when neither branch finds anything, so callers must handle a
            // null list.
            response.ConfigurationPropertyList = null;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                LoadedCloudServiceGatewayPlugin plugin = null;
                CloudServiceGatewayPluginConfig config = null;

                // A Systemreference of 0 falls back to the session's system. For example, a
                // request with 0 from a session on system 3 searches system 3. Any other value,
                // including a negative one, is used as given.
                int system = request.Systemreference;
                if (request.Systemreference == 0)
                {
                    system = ActiveUserSession.Systemreference;
                }

                // A non-empty name takes precedence. The class is then ignored even if no
                // configuration matches the name, in which case the list stays null.
                if (string.IsNullOrEmpty(request.CloudServiceGatewayPluginName) == false)
                {
                    // The name is compared without regard to case. If several configurations
                    // match, only the first one is used.
                    var pluginConfig = _business.CloudServiceGatewayPluginManagement.AllCloudServiceGatewayPluginConfigurations
                        .FirstOrDefault(x => x.Systemreference == system && x.Cloudservicegatewaypluginname.EqualsIgnoreCase(request.CloudServiceGatewayPluginName));

                    if (pluginConfig != null)
                    {
                        String configString = pluginConfig.Configuration;
                        plugin = StaticObjects.CloudServiceGatewayPluginTypes[pluginConfig.Cloudservicegatewaypluginclass.ToUpper()];

                        // The stored Configuration string is JSON, read with the ServiceStack
                        // serializer. Its Values become the returned property list.
                        config = JsonSerializer.DeserializeFromString<CloudServiceGatewayPluginConfig>(configString);

                        response.ConfigurationPropertyList = config.Values;
                    }
                }
                else if (string.IsNullOrEmpty(request.CloudServiceGatewayPluginClass) == false &&
                    StaticObjects.CloudServiceGatewayPluginTypes.ContainsKey(request.CloudServiceGatewayPluginClass.ToUpper()))
                {
                    // This branch is reached only when the upper-cased class is in the type table.
                    // An unknown class leaves the list null.
                    plugin = StaticObjects.CloudServiceGatewayPluginTypes[request.CloudServiceGatewayPluginClass.ToUpper()];
                    config = new CloudServiceGatewayPluginConfig();

                    // The class string is passed exactly as the request gave it, not upper-cased.
                    response.ConfigurationPropertyList = _business.CloudServiceGatewayPluginManagement.GetEmptyCloudServiceGatewayPluginConfiguration(request.CloudServiceGatewayPluginClass);
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
