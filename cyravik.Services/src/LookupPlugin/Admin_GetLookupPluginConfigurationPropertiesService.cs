using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Data;
using System.Linq;
using cyravik.AdminContract;
using cyravik.Data.Dal;
using cyravik.Services.Plugins.LookupPlugin;

namespace cyravik.Services.LookupPlugin
{
    [NeedsAdminRights]
    public class Admin_GetLookupPluginConfigurationPropertiesService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetLookupPluginConfigurationProperties request)
        {
            // GET and POST are handled identically.
            return Post(request);
        }

        public object Post(Admin_GetLookupPluginConfigurationProperties request)
        {
            var response = new Admin_GetLookupPluginConfigurationPropertiesResponse();
            // These stay null when neither a stored configuration nor a known plugin class is
            // found, and the response is still returned without an error.
            response.ConfigurationPropertyList = null;


            // This only reads data, with ReadUncommitted isolation, so it may see uncommitted
            // rows.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                LoadedLookupPlugin loadedLookupPlugin = null;
                LookupPluginConfig lookupPluginConfig = null;
                    var system = request.Systemreference;
                // A system reference of 0 means the system of the current user session.
                if (request.Systemreference == 0)
                {
                    system = this.ActiveUserSession.Systemreference;
                }

                // A plugin name takes precedence. If a name is given but no configuration matches,
                // the plugin class is not consulted at all.
                if (!string.IsNullOrEmpty(request.LookupPluginName))
                {
                    // Exists lookupplugin
                    var lookuppluginconfig = _business.LookupPluginManagement.AllLookupPluginConfigurations.FirstOrDefault(x =>  x.Systemreference == system  && x.Lookuppluginname.EqualsIgnoreCase(request.LookupPluginName));
                    // The name is matched ignoring case, and the first match for the system is
                    // used.
                    if (lookuppluginconfig != null)
                    {
                        var config = lookuppluginconfig.Configuration;
                        // Plugin types are keyed in upper case. Unlike the class branch, this
                        // indexer is not guarded, so a stored class that is not loaded throws
                        // KeyNotFoundException.
                        loadedLookupPlugin = StaticObjects.LookupPluginTypes[lookuppluginconfig.Lookuppluginclass.ToUpper()];
                        lookupPluginConfig = JsonSerializer.DeserializeFromString<LookupPluginConfig>(config);
                        response.ConfigurationPropertyList = lookupPluginConfig.Values;
                        response.ExtendedFieldConfigurationPropertyList = loadedLookupPlugin.ExtendedFieldConfigurationValues;
                        response.FieldConfigurationList = lookupPluginConfig.Fields;
                    }
                }
                else
                {
                    // Without a name, an empty configuration is returned for a known plugin class,
                    // with no field configuration.
                    if (!string.IsNullOrEmpty(request.LookupPluginClass) && StaticObjects.LookupPluginTypes.ContainsKey(request.LookupPluginClass.ToUpper()))
                    {
                        loadedLookupPlugin = StaticObjects.LookupPluginTypes[request.LookupPluginClass.ToUpper()];
                        lookupPluginConfig = new LookupPluginConfig();
                        response.ConfigurationPropertyList = _business.LookupPluginManagement.GetEmptyLookupPluginConfiguration(request.LookupPluginClass);
                        response.ExtendedFieldConfigurationPropertyList = loadedLookupPlugin.ExtendedFieldConfigurationValues;
                        response.FieldConfigurationList = null;
                    }
                }

            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
