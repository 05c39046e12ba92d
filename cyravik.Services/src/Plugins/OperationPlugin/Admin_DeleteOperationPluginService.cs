/*
 * Admin-only endpoint that deletes the listed operation plugin configurations by id inside a unit
 * of work and returns an empty response.
 */
using cyravik.Contract.Operations.OperationPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using System.Data;

namespace cyravik.Services.Plugins.OperationPlugin
{
    [NeedsAdminRights]
    public class Admin_DeleteOperationPluginService : dvBaseSessionSecuredService
    {
        public object Post(Admin_DeleteOperationPluginConfiguration request)
        {
            Admin_DeleteOperationPluginConfigurationResponse response = new Admin_DeleteOperationPluginConfigurationResponse();

            UnitOfWorkHelpers.Run(UnitOfWork, delegate (ISession _session)
            {
                BusinessOperationPluginManagement bopm = new BusinessOperationPluginManagement(_session);
                // The management object tries every id first and then raises one exception listing
                // the ids that failed, so a partly bad list still deletes its valid ids before it
                // throws.
                bopm.DeleteOperationPluginConfiguration(request.OperationPluginConfigurationId);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
