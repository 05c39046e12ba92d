/*
 * Lists two-factor authentication plugin configurations for an administrator, filtered by
 * registered system when one is given. Entities are mapped to DTOs, and each DTO then gets the
 * system's alias and name and the plugin's description. These come from the session and from the
 * static plugin-type table.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin
{
    /// <summary>
    /// Service to get information about all TwoFactorAuthenticationPlugin configurations
    /// </summary>
    [NeedsAdminRights]
    public class Admin_GetTwoFactorAuthenticationPluginConfigurationsService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetTwoFactorAuthenticationPluginConfigurations request)
        {
            return this.Post(request);
        }

        public object Post(Admin_GetTwoFactorAuthenticationPluginConfigurations request)
        {
            // These are declared outside the callback and are overwritten for each item in the
            // loop.
            Registeredsystems tmpSystem = null;
            TwoFactorAuthenticationPluginInfoAttribute tmpPluginInfo = null;

            Admin_GetTwoFactorAuthenticationPluginConfigurationsResponse response = new Admin_GetTwoFactorAuthenticationPluginConfigurationsResponse();

            UnitOfWorkHelpers.Run(UnitOfWork, _session =>
            {
                BusinessTwoFactorAuthenticationPluginManagement businessTwoFactorAuthenticationPluginManagement = new BusinessTwoFactorAuthenticationPluginManagement(_session, ActiveUserSession);

                // Any RegisteredSystem of zero or less turns the filter off. For example, 0
                // returns every configuration, while 7 keeps only those whose Systemreference is
                // 7.
                List<Twofactorauthenticationpluginconfiguration> twoFactorAuthenticationPluginConfigurations = businessTwoFactorAuthenticationPluginManagement.AllTwoFactorAuthenticationPluginConfigurations.Where(x => request.RegisteredSystem <= 0 || x.Systemreference == request.RegisteredSystem).ToList();
                // The display fields are filled on the mapped DTOs, not on the entities.
                response.ResultList = StaticObjects.AutoMapperInstance.Map<List<dtoTwofactorauthenticationpluginconfiguration>>(twoFactorAuthenticationPluginConfigurations);

                foreach (var item in response.ResultList)
                {
                    try
                    {
                        tmpSystem = _session.Get<Registeredsystems>(item.Systemreference);
                        // The plugin class name is upper-cased before the lookup, so a stored
                        // class of "MyPlugin" is looked up under the key "MYPLUGIN".
                        tmpPluginInfo = StaticObjects.TwoFactorAuthenticationPluginTypes[item.Twofactorauthenticationpluginclass.ToUpper()].TwoFactorAuthenticationPluginInfo;

                        // Both lookups run before any assignment, so if either one throws, none of
                        // the three fields is set for this item.
                        item.Systemalias = tmpSystem.Systemalias;
                        item.Systemname = tmpSystem.Systemname;
                        item.Twofactorauthenticationplugindescription = tmpPluginInfo.TwoFactorAuthenticationPluginDescription;
                    }
                    catch (Exception)
                    {
                        // The failure is caught for each item, so one bad item does not stop the
                        // rest from being filled or the list from being returned.
                        _log.WarnFormat("Could not set information for TwoFactorAuthenticationPluginConfiguration {0}", item.Twofactorauthenticationpluginclass.ToUpper());
                    }
                }
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
