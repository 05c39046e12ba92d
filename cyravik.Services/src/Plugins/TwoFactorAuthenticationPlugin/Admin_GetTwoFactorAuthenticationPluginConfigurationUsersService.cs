/*
 * Returns, for an administrator, the users tied to one two-factor authentication plugin
 * configuration, given by its id. The business layer runs the query on the session from the unit
 * of work.
 */
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Data;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin
{
    /// <summary>
    /// Service to get all Users using the specified TwoFactorAuthenticationPlugin
    /// </summary>
    [NeedsAdminRights]
    public class Admin_GetTwoFactorAuthenticationPluginConfigurationUsersService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetTwoFactorAuthenticationPluginConfigurationUsers request)
        {
            // GET and POST share one code path, so both verbs return the same result for the same
            // request.
            return this.Post(request);
        }

        public object Post(Admin_GetTwoFactorAuthenticationPluginConfigurationUsers request)
        {
            Admin_GetTwoFactorAuthenticationPluginConfigurationUsersResponse response = new Admin_GetTwoFactorAuthenticationPluginConfigurationUsersResponse();

            UnitOfWorkHelpers.Run(UnitOfWork, _session =>
            {
                BusinessTwoFactorAuthenticationPluginManagement businessTwoFactorAuthenticationPluginManagement = new BusinessTwoFactorAuthenticationPluginManagement(_session, ActiveUserSession);

                // ResultList is set inside the callback on the response object created outside it,
                // and that same object is returned after Run.
                response.ResultList = businessTwoFactorAuthenticationPluginManagement.GetTwoFactorAuthenticationPluginConfigurationUsers(request.TwoFactorAuthenticationPluginConfigurationId);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
