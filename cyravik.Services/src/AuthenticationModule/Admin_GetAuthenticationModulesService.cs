/*
 * Returns, for an administrator, the authentication module configurations, optionally narrowed to
 * one registered system and to modules whose loaded plugin instance supports a given client type.
 * The matching entities are mapped to DTOs. Each DTO then gets the plugin's description from the
 * plugin type table and the alias and name of its registered system. All of this runs inside one
 * read-uncommitted unit of work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.AuthenticationModule;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.AuthenticationModule
{
    [NeedsAdminRights]
    public class Admin_GetAuthenticationModulesService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetAuthenticationModules request)
        {
            return Post(request);
        }

        public object Post(Admin_GetAuthenticationModules request)
        {            
            Registeredsystems tmpSystem = null;
            cyravik.Contract.Plugins.AuthenticationModulePlugin.AuthenticationModuleInfoAttribute tmpPluginInfo = null;
            
            var response = new Admin_GetAuthenticationModulesResponse();
            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                var businessAuthenticationModuleManagement = new BusinessAuthenticationModuleManagement(_session);
                var allItems = businessAuthenticationModuleManagement.AllAuthenticationModuleConfigurations;
                // A value of zero or less turns off each filter. Example: RegisteredSystem 0 and
                // ClientType 3 keep every configuration, from any system, whose plugin instance
                // for its Configurationid lists client type 3 among its supported clients.
                var list = allItems.Where(x => (request.RegisteredSystem <= 0 || x.Systemreference == request.RegisteredSystem) &&
                (request.ClientType <= 0 || StaticObjects.AuthenticationModulePluginInstances[x.Configurationid].SupportedClients.Exists(s=> s.ClientType==request.ClientType))).ToList();

                response.ResultList = StaticObjects.AutoMapperInstance.Map<List<dtoAuthenticationmoduleconfiguration>>(list);
                foreach (var item in response.ResultList)
                {
                    tmpSystem = _session.Get<Registeredsystems>(item.Systemreference);
                    try
                    {
                        // The class name is uppercased before the lookup, so Foo and FOO hit the
                        // same entry. A lookup that throws lands in the catch below, which marks
                        // only this DTO with the error text instead of failing the whole list.
                        tmpPluginInfo = StaticObjects.AuthenticationModulePluginTypes[item.Authenticationmoduleclass.ToUpper()]
                            .AuthenticationModuleInfo;
                        item.Authenticationmoduledescription = tmpPluginInfo.AuthenticationModuleDescription;
                    }
                    catch (Exception ex)
                    {
                        item.Authenticationmoduledescription =
                            "ERROR:Plugin was not loaded!!!";
                        _log.Error(
                            string.Format(
                                "Needed authentication plugin \"{0}\" was not loaded.",
                                item.Authenticationmoduleclass),
                            ex);
                    }
                    // System alias and name are copied after the plugin lookup, so they are filled
                    // even when the description fell back to the error text.
                    item.Systemalias = tmpSystem.Systemalias;
                    item.Systemname = tmpSystem.Systemname;
                }
            }, IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
