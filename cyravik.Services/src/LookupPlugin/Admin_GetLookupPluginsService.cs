/*
 * Returns a list describing each registered lookup plugin to callers of a class marked
 * NeedsAdminRights. It reads the info object of every entry in the shared
 * StaticObjects.LookupPluginTypes registry and maps that list to dtoLookupplugin items with the
 * shared AutoMapper instance.
 */
using cyravik.Contract;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Contract.Operations.OperationPlugin;
using cyravik.Services.Common;
using cyravik.Services.Plugins.LookupPlugin;
using cyravik.Services.RequestFilters;
using ServiceStack;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.LookupPlugin
{
    [NeedsAdminRights]
    public class Admin_GetLookupPluginsService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET and POST both go through Post, so either verb gives the same response.
        /// </summary>
        public object Get(Admin_GetLookupPlugins request)
        {
            return Post(request);
        }

        public object Post(Admin_GetLookupPlugins request)
        {
            Admin_GetLookupPluginsResponse response = new Admin_GetLookupPluginsResponse();

            // The order follows the registry's Values enumeration, and an empty registry gives an
            // empty ResultList.
            var lookupPluginInfoAttributeList = StaticObjects.LookupPluginTypes.Values.Select(x => x.LookupPluginInfo).ToList();

            response.ResultList = StaticObjects.AutoMapperInstance.Map<List<dtoLookupplugin>>(lookupPluginInfoAttributeList);

            return response;
        }
    }
}
