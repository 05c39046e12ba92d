/*
 * Holds process-wide state that the services share as static properties: the loaded server
 * settings, base URLs, license data, the database and backup manager singletons, an NHibernate
 * session factory, the AutoMapper instance and the plugin registries. Nothing here fills the
 * settable properties. They are assigned from outside and read wherever needed, so callers rely on
 * them being set first. Plugins are kept in pairs: a string-keyed dictionary of loaded plugin
 * types and a concurrent dictionary of created instances.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Contract.Plugins.OperationPlugin;
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using cyravik.Contract.Plugins.SystemLinkPlugin;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Services.Plugins;
using cyravik.Services.Plugins.AuthenticationModulePlugin;
using cyravik.Services.Plugins.CloudServiceGatewayPlugin;
using cyravik.Services.Plugins.LookupPlugin;
using cyravik.Services.Plugins.OperationPlugin;
using cyravik.Services.Plugins.ServiceExtensionPlugin;
using cyravik.Services.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Services.Plugins.WorkflowActionPlugin;
using cyravik.Services.Maintenance.Backup;
using cyravik.Services.Maintenance.Database;
using NHibernate;

namespace cyravik.Services.Common
{
    public class StaticObjects
    {
        /// <summary>
        /// The event logger reads this to choose between service logging and console output.
        /// </summary>
        public static ServerSettings CurrentSettings { get; set; }
        public static string BaseUrl { get; set; }
        public static string LocalhostBaseUrl { get; set; }
        public static dvLicenseInformation License { get; set; }

        //Managers
        public static DatabaseManager GlobalDatabaseManager { get { return DatabaseManager.Instance; } }
        /// <summary>
        /// Both manager properties forward to the classes' own Instance members on each read and
        /// keep no reference here.
        /// </summary>
        public static BackupManager GlobalBackupManager { get { return BackupManager.Instance; } }

        private static ISessionFactory _globalThreadBoundSessionFactory;
        public static ISessionFactory GlobalThreadBoundDatabaseSessionFactory
        {
            get
            {
                // The factory is built on the first read and reused afterwards.
                if (_globalThreadBoundSessionFactory == null)
                {
                    var props = new Dictionary<string, string>();
                    // With the thread_static context, NHibernate binds the current session to the
                    // calling thread, so each thread sees its own current session from this
                    // factory.
                    props["current_session_context_class"] = "thread_static";
                    _globalThreadBoundSessionFactory = DatabaseConfiguration.CreateSessionFactory(props);
                }

                return _globalThreadBoundSessionFactory;
            }
        }

        public static AutoMapper.Mapper AutoMapperInstance { set; get; }

        /// <summary>
        /// Type registries map a string key to a loaded plugin description. The system link and
        /// batch import registries have no matching instance cache here.
        /// </summary>
        internal static Dictionary<string, ISystemLink> SystemLinkPluginTypes { get; set; }

        internal static Dictionary<string, LoadedWorkflowActionPlugin> WorkflowActionPluginTypes { get; set; }

        internal static Dictionary<string, LoadedAuthenticationModulePlugin> AuthenticationModulePluginTypes { get; set; }
        /// <summary>
        /// Instance caches use ConcurrentDictionary so that concurrent requests can add and read
        /// instances. Most of them are keyed by int.
        /// </summary>
        internal static ConcurrentDictionary<int, IAuthenticationModule> AuthenticationModulePluginInstances { get; set; }

        internal static Dictionary<string, LoadedLookupPlugin> LookupPluginTypes { get; set; }
        internal static ConcurrentDictionary<int, ILookupPlugin> LookupPluginInstances { get; set; }

        internal static Dictionary<string, LoadedOperationPlugin> OperationPluginTypes { get; set; }
        internal static ConcurrentDictionary<int, IOperationPlugin> OperationPluginInstances { get; set; }

        internal static Dictionary<string, IBatchImportScript> BatchImportScriptPluginTypes { get; set; }

        internal static Dictionary<string, LoadedServiceExtensionPlugin> ServiceExtensionPluginTypes { get; set; }

        /// <summary>
        /// Unlike the other instance caches, service extension instances are keyed by string.
        /// </summary>
        internal static ConcurrentDictionary<string, IServiceExtensionPlugin> ServiceExtensionPluginInstances { get; set; }

        internal static Dictionary<string, LoadedTwoFactorAuthenticationPlugin> TwoFactorAuthenticationPluginTypes { get; set; }
        internal static ConcurrentDictionary<int, ITwoFactorAuthenticationPlugin> TwoFactorAuthenticationPluginInstances { get; set; }

        internal static Dictionary<string, LoadedCloudServiceGatewayPlugin> CloudServiceGatewayPluginTypes { get; set; }
        internal static ConcurrentDictionary<int, ICloudServiceGatewayPlugin> CloudServiceGatewayPluginInstances { get; set; }

        public static Dictionary<string, dvRestriction> Restrictions { get; set; }
    }
}
