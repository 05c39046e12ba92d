/*
 * Creates or updates a two-factor authentication plugin configuration for an administrator. The
 * DTO from the request is mapped to its data entity, and the business layer then stores it with
 * the configuration properties, on a session from the unit of work.
 */
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Data;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin
{
    /// <summary>
    /// Service to set a TwoFactorAuthenticationPlugin
    /// </summary>
    [NeedsAdminRights]
    public class Admin_SetTwoFactorAuthenticationPluginConfigurationService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetTwoFactorAuthenticationPluginConfiguration request)
        {
            Admin_SetTwoFactorAuthenticationPluginConfigurationResponse response = new Admin_SetTwoFactorAuthenticationPluginConfigurationResponse();

            UnitOfWorkHelpers.Run(UnitOfWork, _session =>
            {
                BusinessTwoFactorAuthenticationPluginManagement businessTwoFactorAuthenticationPluginManagement = new BusinessTwoFactorAuthenticationPluginManagement(_session, ActiveUserSession);

                // AutoMapper turns the contract DTO into the data entity, which is the type the
                // business layer expects.
                Twofactorauthenticationpluginconfiguration twoFactorAuthenticationPluginConfiguration = StaticObjects.AutoMapperInstance.Map<Twofactorauthenticationpluginconfiguration>(request.TwoFactorAuthenticationPluginConfiguration);
                // The property list goes to the business layer as it comes in the request and is
                // not mapped.
                businessTwoFactorAuthenticationPluginManagement.SetTwoFactorAuthenticationPluginConfiguration(twoFactorAuthenticationPluginConfiguration, request.ConfigurationPropertyList);
            }, IsolationLevel.ReadUncommitted);

            // The response comes back with no fields set, so success shows only as the absence of
            // an exception.
            return response;
        }
    }
}
