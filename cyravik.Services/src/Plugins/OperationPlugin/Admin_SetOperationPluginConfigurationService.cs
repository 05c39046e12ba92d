/*
 * Admin-only endpoint that maps the incoming configuration DTO to its entity and passes it, with
 * the property list, to the management object, which validates it, stores it and restarts the
 * plugin instance.
 */
using cyravik.Contract.Operations.OperationPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using System.Data;

namespace cyravik.Services.Plugins.OperationPlugin
{
    [NeedsAdminRights]
    public class Admin_SetOperationPluginConfigurationService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetOperationPluginConfiguration request)
        {
            Admin_SetOperationPluginConfigurationResponse response = new Admin_SetOperationPluginConfigurationResponse();

            UnitOfWorkHelpers.Run(UnitOfWork, delegate (ISession _session)
            {
                BusinessOperationPluginManagement bopm = new BusinessOperationPluginManagement(_session);
                // The Configurationid of the mapped entity decides the path taken: zero or less
                // inserts a new row, and anything else updates an existing one.
                Operationpluginconfiguration operationPluginConfiguration = StaticObjects.AutoMapperInstance.Map<Operationpluginconfiguration>(request.OperationPluginConfiguration);

                // Validation failures throw, and so do errors after validation.
                bopm.SetOperationPluginConfiguration(operationPluginConfiguration, request.ConfigurationPropertyList);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
