/*
 * Returns a list describing each registered operation plugin to callers of a class marked
 * NeedsAdminRights. It reads the info object of every entry in the shared
 * StaticObjects.OperationPluginTypes registry and maps that list to dtoOperationplugin items with
 * the shared AutoMapper instance.
 */
using cyravik.Contract;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.OperationPlugin;
using cyravik.Services.Common;
using cyravik.Services.Plugins.OperationPlugin;
using cyravik.Services.RequestFilters;
using ServiceStack;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.OperationPlugin
{
    [NeedsAdminRights]
    public class Admin_GetOperationPluginsService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET and POST both go through Post, so either verb gives the same response.
        /// </summary>
        public object Get(Admin_GetOperationPlugins request)
        {
            return Post(request);
        }

        public object Post(Admin_GetOperationPlugins request)
        {
            Admin_GetOperationPluginsResponse response = new Admin_GetOperationPluginsResponse();

            // The order follows the registry's Values enumeration, and an empty registry gives an
            // empty ResultList.
            var operationPluginInfoAttributeList = StaticObjects.OperationPluginTypes.Values.Select(x => x.OperationPluginInfo).ToList();

            response.ResultList = StaticObjects.AutoMapperInstance.Map<List<dtoOperationplugin>>(operationPluginInfoAttributeList);

            return response;
        }
    }
}
