/*
 * Returns the info of every plugin type in the shared CloudServiceGatewayPluginTypes collection,
 * mapped to contract DTOs, for an admin-only request sent by GET or POST.
 */
namespace cyravik.Services.CloudServiceGatewayPlugin
{
    using System.Collections.Generic;
    using System.Linq;

    using cyravik.Contract.Operations.CloudServiceGatewayPlugin;
    using cyravik.Services.Common;
    using static cyravik.Services.Common.StaticObjects;
    using cyravik.Services.Plugins.CloudServiceGatewayPlugin;
    using cyravik.Services.RequestFilters;

    using ServiceStack;

    [NeedsAdminRights]
    public class Admin_GetCloudServiceGatewayPluginsService : dvBaseSessionSecuredService
    {
        #region Public Methods and Operators

        // API interfaces ------------------------------------

        public object Get(Admin_GetCloudServiceGatewayPlugins request)
        {
            // GET only forwards to Post, so both verbs build the same response.
            return this.Post(request);
        }

        public object Post(Admin_GetCloudServiceGatewayPlugins request)
        {
            var response = new Admin_GetCloudServiceGatewayPluginsResponse();
            var pluginInfoList =
                CloudServiceGatewayPluginTypes.Values.Select(x => x.CloudServiceGatewayPluginInfo).ToList();
            // The static AutoMapperInstance converts the info objects into contract DTOs; an empty
            // plugin collection yields an empty ResultList.
            response.ResultList = AutoMapperInstance.Map<List<cyravik.Contract.Dto.dtoCloudservicegatewayplugin>>(pluginInfoList);
            return response;
        }

        #endregion
    }
}
