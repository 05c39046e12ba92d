/*
 * Admin-only service that returns the editable configuration properties of a two-factor
 * authentication plugin; GET requests are handled by the POST method. Inside one unit of work it
 * takes one of two paths. Given a plugin name, it finds the saved configuration and returns the
 * values deserialized from its JSON. Given only a plugin class, it asks the business layer for an
 * empty property template for that class. If neither path yields a result, the response carries a
 * null list.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;
using cyravik.Services.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Services.RequestFilters;
using NHibernate;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Linq;

namespace cyravik.Services.Plugins.TwoFactorAuthentication
{
    [NeedsAdminRights]
    public class Admin_GetTwoFactorAuthenticationPluginConfigurationPropertiesService :
        dvBaseSessionSecuredService
        {

        public object Get(Admin_GetTwoFactorAuthenticationPluginConfigurationProperties request)
        {
            return this.Post(request);

        }

        public object Post(Admin_GetTwoFactorAuthenticationPluginConfigurationProperties request)
        {

            var response = new Admin_GetTwoFactorAuthenticationPluginConfigurationPropertiesResponse();

            response.ConfigurationPropertyList = null;

            UnitOfWorkHelpers.Run(UnitOfWork,
                (_session) =>
                {

                    var bp = new BusinessTwoFactorAuthenticationPluginManagement(_session, ActiveUserSession);

                    Plugins.TwoFactorAuthenticationPlugin.LoadedTwoFactorAuthenticationPlugin pluginType = null;
                    Contract.Plugins.TwoFactorAuthenticationPlugin.TwoFactorAuthenticationPluginConfig config = null;

                    int sysref = request.Systemreference;
                    // A Systemreference of 0 in the request means the caller's own system.
                    if (request.Systemreference == 0) { sysref = ActiveUserSession.Systemreference; }

                    //Config existing?
                    if (!string.IsNullOrEmpty(request.TwoFactorAuthenticationPluginName))
                    {

                        // Lookup by name wins over lookup by class: once a name is given, the
                        // class is not consulted, even when no saved configuration matches. The
                        // name comparison ignores case, and only configurations of the resolved
                        // system are considered.
                        var existing = bp.AllTwoFactorAuthenticationPluginConfigurations.FirstOrDefault(x => x.Systemreference == sysref && x.Twofactorauthenticationpluginname.EqualsIgnoreCase(request.TwoFactorAuthenticationPluginName));
                        if (existing != null)
                        {
                            var json = existing.Configuration;
                            // Plugin classes are looked up by upper-cased key here and below, so
                            // the stored class name is upper-cased first.
                            pluginType = StaticObjects.TwoFactorAuthenticationPluginTypes[existing.Twofactorauthenticationpluginclass.ToUpper()];
                            config = JsonSerializer.DeserializeFromString<Contract.Plugins.TwoFactorAuthenticationPlugin.TwoFactorAuthenticationPluginConfig>(json);

                            response.ConfigurationPropertyList = config.Values;
                        }
                    }
                    else
            if (!string.IsNullOrEmpty(request.TwoFactorAuthenticationPluginClass))
                    {
                        // The key is checked first, so an unknown class leaves the list null
                        // instead of failing.
                        if (StaticObjects.TwoFactorAuthenticationPluginTypes.ContainsKey(request.TwoFactorAuthenticationPluginClass.ToUpper()))
                        {

                            pluginType = StaticObjects.TwoFactorAuthenticationPluginTypes[request.TwoFactorAuthenticationPluginClass.ToUpper()];
                            config = new Contract.Plugins.TwoFactorAuthenticationPlugin.TwoFactorAuthenticationPluginConfig();

                            // The business layer gets the class name as sent, not upper-cased.
                            response.ConfigurationPropertyList = bp.GetEmptyTwoFactorAuthenticationPluginConfiguration(request.TwoFactorAuthenticationPluginClass);
                        }
                    }


                }, System.Data.IsolationLevel.ReadUncommitted);


            return response;

        }
    }
}
