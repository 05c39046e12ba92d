/*
 * Lets an administrator reset a two-factor authentication plugin configuration. The whole request
 * is handed to the business layer, which runs on the unit-of-work session.
 */
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Data;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin
{
    /// <summary>
    /// Service to reset a TwoFactorAuthenticationPlugin configuration
    /// </summary>
    [NeedsAdminRights]
    public class Admin_ResetTwoFactorAuthenticationPluginConfiguration : dvBaseSessionSecuredService
    {
        /// <summary>
        /// The request type has the same name as this service class, so it must be written with its
        /// full namespace.
        /// </summary>
        public object Post(cyravik.Contract.Operations.TwoFactorAuthenticationPlugin.Admin_ResetTwoFactorAuthenticationPluginConfiguration request)
        {
            Admin_ResetTwoFactorAuthenticationPluginConfigurationResponse response = new Admin_ResetTwoFactorAuthenticationPluginConfigurationResponse();

            UnitOfWorkHelpers.Run(UnitOfWork, _session =>
            {
                BusinessTwoFactorAuthenticationPluginManagement businessTwoFactorAuthenticationPluginManagement = new BusinessTwoFactorAuthenticationPluginManagement(_session, ActiveUserSession);

                // The whole request object is passed on, unlike the delete service, which passes
                // only an id.
                businessTwoFactorAuthenticationPluginManagement.ResetTwoFactorAuthenticationPluginConfiguration(request);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
