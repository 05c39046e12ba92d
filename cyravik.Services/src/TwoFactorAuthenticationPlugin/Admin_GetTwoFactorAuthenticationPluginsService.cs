using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;
using System.Linq;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using System.Collections.Generic;
using cyravik.Services.RequestFilters;
using cyravik.Services.Plugins.TwoFactorAuthenticationPlugin;

namespace cyravik.Services.TwoFactorAuthenticationPlugin
{
	/// <summary>
	/// Operations service for get available two factor authentication plugin implementations
	/// </summary>
	[NeedsAdminRights]
	public class Admin_GetTwoFactorAuthenticationPluginsService : dvBaseSessionSecuredService
	{
        /// <summary>
        /// Operation to get a list of all available two factor authentication plugin implementations
        /// </summary>
        public object Get(Admin_GetTwoFactorAuthenticationPlugins request)
        {
            // GET delegates to POST, so both verbs return the same list.
            return Post(request);
        }
        /// <summary>
        /// Operation to get a list of all available two factor authentication plugin implementations
        /// </summary>
        public object Post(Admin_GetTwoFactorAuthenticationPlugins request)
        {
            Admin_GetTwoFactorAuthenticationPluginsResponse response = new Admin_GetTwoFactorAuthenticationPluginsResponse();
            // There is one entry per registered plugin type. If no types are registered, the
            // result is an empty list.
            var plugins = StaticObjects.TwoFactorAuthenticationPluginTypes.Values.Select(x => x.TwoFactorAuthenticationPluginInfo)
                .ToList();

            // Plugin info objects are mapped to DTOs, so the response carries only the fields that
            // the dtoTwofactorauthenticationplugin mapping defines.
            response.ResultList = StaticObjects.AutoMapperInstance.Map<List<cyravik.Contract.Dto.dtoTwofactorauthenticationplugin>>(plugins);
            return response;
        }
	}
}
