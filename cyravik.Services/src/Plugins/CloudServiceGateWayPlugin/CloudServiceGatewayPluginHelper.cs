/*
 * Describes a discovered plugin class by its type, class name and info attribute, and provides a
 * static entry point that loads and initializes all active plugin configurations inside one unit
 * of work.
 */
using cyravik.Services.Common;
using System.Data;

namespace cyravik.Services.Plugins.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Entry type of StaticObjects.CloudServiceGatewayPluginTypes: loading matches
    /// CloudServiceGatewayPluginClassName, ignoring case, and instantiates
    /// CloudServiceGatewayPluginType.
    /// </summary>
    internal class LoadedCloudServiceGatewayPlugin
    {
        #region Properties

        internal System.Type CloudServiceGatewayPluginType { get; set; }

        internal string CloudServiceGatewayPluginClassName { get; set; }

        internal Contract.Plugins.CloudServiceGatewayPlugin.CloudServiceGatewayPluginInfoAttribute CloudServiceGatewayPluginInfo { get; set; }

        #endregion
    }

    public class CloudServiceGatewayPluginHelper
    {
        #region Public Methods

        /// <summary>
        /// Loads and calls all the plugins
        /// </summary>
        public static void LoadAndRunCloudServiceGatewayPlugins()
        {
            var uow = new UnitOfWork(null);
            // Uses ReadUncommitted isolation; errors for single configurations are logged inside
            // the manager, so this returns normally unless the query or the unit of work itself
            // fails.
            UnitOfWorkHelpers.Run(uow, session =>
            {
                var csgpm = new BusinessCloudServiceGatewayPluginManagement(session);
                csgpm.LoadAndInitAllCloudServiceGatewayPluginConfigurations();
            }, IsolationLevel.ReadUncommitted);
        }

        #endregion
    }
}
