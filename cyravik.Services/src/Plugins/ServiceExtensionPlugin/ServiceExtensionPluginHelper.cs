/*
 * Entry points for starting and stopping service extension plugins. Each method opens its own unit
 * of work and runs one UnitOfWorkHelpers.Run call at ReadUncommitted isolation. Inside it, the
 * session goes to a new BusinessServiceExtensionPluginManagement, which either loads and
 * initialises the plugins or uninitialises and unloads them.
 */
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Services.Common;
using System.Data;

namespace cyravik.Services.Plugins.ServiceExtensionPlugin
{
    public class ServiceExtensionPluginHelper
    {
        public static void LoadAndRunServiceExtensionPlugins()
        {
            var unit = new UnitOfWork();

            UnitOfWorkHelpers.Run(unit,
                p =>
                {
                    BusinessServiceExtensionPluginManagement mgmt = new BusinessServiceExtensionPluginManagement(p);
                    mgmt.LoadAndInitAllServiceExtensionPlugins();
                }, System.Data.IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Builds its own management object and unit of work rather than reusing the ones from
        /// loading.
        /// </summary>
        public static void UnloadServiceExtensionPlugins()
        {
            var unit = new UnitOfWork();

            UnitOfWorkHelpers.Run(unit,
                p =>
                {
                    BusinessServiceExtensionPluginManagement mgmt = new BusinessServiceExtensionPluginManagement(p);
                    mgmt.UnInitAndUnloadAllServiceExtensionPlugins();
                }, System.Data.IsolationLevel.ReadUncommitted);
        }
    }
}
