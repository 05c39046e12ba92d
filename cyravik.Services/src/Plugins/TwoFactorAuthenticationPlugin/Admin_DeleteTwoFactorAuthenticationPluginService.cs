/*
 * Lets an administrator delete one two-factor authentication plugin configuration by its id. The
 * business layer is built on the unit-of-work session and does the deletion.
 */
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Data;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin
{
    /// <summary>
    /// Service to delete a TwoFactorAuthenticationPlugin
    /// </summary>
    [NeedsAdminRights]
    public class Admin_DeleteTwoFactorAuthenticationPluginService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// No field of the response is set here, so the caller sees success only as the absence of
        /// an exception.
        /// </summary>
        public object Post(Admin_DeleteTwoFactorAuthenticationPluginConfiguration request)
        {
            Admin_DeleteTwoFactorAuthenticationPluginConfigurationResponse response = new Admin_DeleteTwoFactorAuthenticationPluginConfigurationResponse();

            // The business object is created inside the callback, so it works on the session this
            // call provides, at ReadUncommitted isolation.
            UnitOfWorkHelpers.Run(UnitOfWork, _session =>
            {
                BusinessTwoFactorAuthenticationPluginManagement businessTwoFactorAuthenticationPluginManagement = new BusinessTwoFactorAuthenticationPluginManagement(_session, ActiveUserSession);

                // Only the configuration id is taken from the request.
                businessTwoFactorAuthenticationPluginManagement.DeleteTwoFactorAuthenticationPluginConfiguration(request.TwoFactorAuthenticationPluginConfigurationId);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
