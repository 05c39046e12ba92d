/*
 * Admin-only query that lists operation plugin configurations, optionally for one registered
 * system, and fills in display fields that the stored rows lack. All rows are fetched and filtered
 * in memory, then mapped to DTOs through the shared AutoMapper instance. Each DTO is then given
 * its system's alias and name from a session lookup, and its plugin description from the plugin
 * types loaded in StaticObjects.
 */
using cyravik.Contract.Operations.OperationPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace cyravik.Services.Plugins.OperationPlugin
{
    [NeedsAdminRights]
    public class Admin_GetOperationPluginConfigurationsService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetOperationPluginConfigurations request)
        {
            // GET requests are handled exactly like POST requests.
            return Post(request);
        }

        public object Post(Admin_GetOperationPluginConfigurations request)
        {
            // Declared outside the loop and reused on every pass; tmpSystem is reassigned by each
            // lookup and tmpPluginInfo is reset each pass, so one entry's values cannot carry over
            // to the next.
            Registeredsystems tmpSystem = null;
            Contract.Plugins.OperationPlugin.OperationPluginInfoAttribute tmpPluginInfo = null;

            Admin_GetOperationPluginConfigurationsResponse response = new Admin_GetOperationPluginConfigurationsResponse();

            UnitOfWorkHelpers.Run(UnitOfWork, delegate (ISession _session)
            {
                BusinessOperationPluginManagement bopm = new BusinessOperationPluginManagement(_session);
                // A RegisteredSystem of zero or less turns the filter off. For example, 0 returns
                // every configuration, while 5 keeps only those whose Systemreference is 5.
                List<Operationpluginconfiguration> conf = bopm.AllOperationPluginConfigurations.Where(x => request.RegisteredSystem <= 0 || (x.Systemreference == request.RegisteredSystem)).ToList();

                // The loop below writes straight into these mapped DTOs, so the fields it sets
                // appear in the response.
                response.ResultList = StaticObjects.AutoMapperInstance.Map<List<Contract.Dto.dtoOperationpluginconfiguration>>(conf);

                foreach (var opc in response.ResultList)
                {
                    // A dangling reference makes this null; the system fields are then left unset.
                    tmpSystem = _session.Get<Registeredsystems>(opc.Systemreference);
                    // The plugin class must be registered in the loaded types under its
                    // upper-cased name, otherwise the description is left unset.
                    tmpPluginInfo = null;
                    // The null-conditional operator turns a missing class name into a null key,
                    // which skips the dictionary lookup.
                    string tmpPluginKey = opc.Operationpluginclass?.ToUpper();
                    if (tmpPluginKey != null && StaticObjects.OperationPluginTypes.ContainsKey(tmpPluginKey))
                        tmpPluginInfo = StaticObjects.OperationPluginTypes[tmpPluginKey].OperationPluginInfo;

                    if (tmpSystem != null)
                    {
                        opc.Systemalias = tmpSystem.Systemalias;
                        opc.Systemname = tmpSystem.Systemname;
                    }
                    if (tmpPluginInfo != null)
                        opc.Operationplugindescription = tmpPluginInfo.OperationPluginDescription;
                }

            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
