/*
 * Starts and stops the server engine. StartServer blocks until WMI (on Windows), licence, OEM and
 * database checks pass or decide on maintenance mode. It then merges the brand and licence
 * restrictions, sets the culture, starts the ServiceStack listener on the computed base URLs and
 * loads plugins. StartBackgroundServices must run only after StartServer has returned true,
 * because it registers the task list in the app host's container and builds the composite from
 * there. A licence update event can stop everything and end the process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using cyravik.AdminContract.Dto;
using cyravik.Branding;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Branding;
using cyravik.Services.Common;
using cyravik.Services.Dashboard;
using cyravik.Services.Helper;
using cyravik.Services.Licensing;
using cyravik.Services.Maintenance;
using cyravik.Services.Maintenance.Database;
using cyravik.Services.Maintenance.MaintenanceCommandLogic;
using cyravik.Services.Plugins;
using cyravik.Services.Plugins.AuthenticationModulePlugin;
using cyravik.Services.Plugins.CloudServiceGatewayPlugin;
using cyravik.Services.Plugins.LookupPlugin;
using cyravik.Services.Plugins.OperationPlugin;
using cyravik.Services.Plugins.ServiceExtensionPlugin;
using cyravik.Services.Plugins.TwoFactorAuthenticationPlugin;
using log4net;
using ServiceStack;
using ServiceStack.Host.HttpListener;
using ServiceStack.Logging.Log4Net;
using File=System.IO.File;

namespace cyravik.Server
{
	/// <summary>
	/// Class for cyravik.Server Engine
	/// </summary>
	public class ServiceHost
	{
		/// <summary>
		/// Set by StartServer and stays null if StartServer returns early; StopServer and
		/// StartBackgroundServices depend on it.
		/// </summary>
		private AppListenerHost _appHost = null;
		/// <summary>
		/// Logger
		/// </summary>
		private static ILog _log = LogManager.GetLogger("cyravik.Server");

		/// <summary>
		/// Stays null until StartBackgroundServices runs, which StopBackgroundServices checks.
		/// </summary>
		private BackgroundServicesHost _backgroundServicesHost = null;

		/// <summary>
		/// Start cyravik.Server Engine
		/// </summary>
		public bool StartServer()
		{
            // Wait for WMI at OS startup
            if(PlatformHelper.IsLinux == false)
            {
                string error = null;
                // Blocks startup with a retry every 5 seconds, with no limit, until the processor
                // id can be read through WMI.
                while (WmiHelper.GetProcessorId(out error) == false)
                {
                    _log.WarnFormat("Could not read from WMI. Retry in 5 seconds. Details:{0}", error);
                    System.Threading.Thread.Sleep(5 * 1000);
                }

                _log.Info("WMI Connection sucessful");

                // System information is awaited and logged on a pool thread, so startup does not
                // wait for it.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        _log.Info(WmiHelper.WaitForSystemInformation());

                    }
                    catch (Exception)
                    {

                    }
                });
            }

            _log.Debug("Server startup: License check");

            // The licences are read before they are checked. Any exception from the check stops
            // startup, and the error goes to the event log as well as log4net.
            LicenseReader.ReadLicenses();
            try
			{
				LicenseChecker.CheckLicenses();
			}
			catch(Exception ex)
			{
				var error = string.Format("Error while checking product license. Details: {0}", ex.Message);

				clsHelper.WriteEventLogEntry(error, EventLogEntryType.Error);
				_log.Error(error);
				return false;
			}

			// Subscribed only after a successful check, so later licence changes reach
			// LicenseInfo_OnLicenseInfoUpdate.
			LicenseInfo.OnLicenseInfoUpdate += LicenseInfo_OnLicenseInfoUpdate;

            _log.Debug("Server startup: License check finished");

            _log.Info("Starting OEM Startupcheck...");
            String reason = null;
            // A failed OEM check ends startup with false, and the reason is logged in both places.
            if (ServerBrandManager.AppProfile.StartupCheck(out reason))
            {
                _log.Info("OEM Startupcheck successful...");
            }
            else
            {
                clsHelper.WriteEventLogEntry("OEM Startupcheck failed: " + reason, EventLogEntryType.Error);
                _log.Error("OEM Startupcheck failed: " + reason);
                return false;
            }

			// Keys are compared ignoring case. Brand restrictions go in first, so on a clash the
			// brand value wins: brand "Export" and licence "export" keep the brand entry and log
			// the licence one as not added.
			StaticObjects.Restrictions = new Dictionary<string, Contract.Common.dvRestriction>(StringComparer.InvariantCultureIgnoreCase);
            foreach(KeyValuePair<string, Contract.Common.dvRestriction> keyValuePair in ServerBrandManager.AppProfile.GetRestrictions())
            {
                if(!StaticObjects.Restrictions.ContainsKey(keyValuePair.Key))
                {
                    StaticObjects.Restrictions.Add(keyValuePair.Key, keyValuePair.Value);
                }
                else
                {
                    _log.Info(string.Format("Could not add Brand Restriction: {0}", keyValuePair.Key));
                }
            }

            foreach (KeyValuePair<string, Contract.Common.dvRestriction> keyValuePair in LicenseChecker.Restrictions)
			{
				if (!StaticObjects.Restrictions.ContainsKey(keyValuePair.Key))
				{
					StaticObjects.Restrictions.Add(keyValuePair.Key, keyValuePair.Value);
				}
				else
                {
                    _log.Info(string.Format("Could not add License Restriction: {0}", keyValuePair.Key));
                }
			}

			MappingHelper.CreateMappings();

            _log.Info("Checking for database");
            // Only this local copy of the database information is used until a retry refreshes it.
            var info = StaticObjects.GlobalDatabaseManager.DatabaseInformation;
            bool tryAgain = false;

            // Starts from the configured flag and can only be raised to true here. An empty
            // database or one needing an update forces maintenance mode.
            bool startInMaintenanceMode = StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode;

            int retryCounter = 0;
            do
            {
                _log.Info(string.Format("Database version: {0}", info.Version.ToString()));
                tryAgain = false;
                // When the server can create or update the schema, an empty or outdated database
                // leads to maintenance mode, and a missing database leads to a retry.
                if (info.UpdateOrCreatePossible)
                {

                    if (info.Isemptydatabase)
                    {
                        _log.Warn("Found empty database. Please create a database and restart the Server.");
                        startInMaintenanceMode = true;
                    }
                    else if (info.Databaseexists == false)
                    {
                        _log.Warn("No database installed. Please create a database and restart the Server.");
                        // The retry depends on the configured flag, not the local one. Configured
                        // maintenance mode skips waiting for a missing database, and startup goes
                        // on as before.
                        tryAgain = !StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode;
                    }
                    else
                    {
                        _log.Warn("Database needs an update. Please open cyravik.Admin and update the database.");
                        _log.WarnFormat("Current Version {0}", info.Version.ToString());
                        _log.WarnFormat("Available Version {0}", info.AvailableVersion.ToString());
                        startInMaintenanceMode = true;
                        

                    }
                }
                else
                {
                    // When the server cannot create the database, a missing database or no create
                    // permission leads to a retry unless maintenance mode was configured.
                    if (info.Databaseexists == false || info.Cancreatedatabase == false)
                    {
                        _log.Error("The Server will not be able to install a database on his own. Please provide a working administrative connectionstring or create a database on your own.");
                        _log.ErrorFormat("Current administrative connectionstring is {0}.", string.IsNullOrEmpty(info.Administrationconnectionstring) ? "not set" : "set but not usable");
                        tryAgain = !StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode;
                    }
                }
                // A retry waits 30 seconds, forces a fresh database check and reloads the
                // information. The loop has no limit, so StartServer blocks until the database is
                // usable or maintenance mode was configured.
                if(tryAgain)
                {
                    _log.Warn("Database not reachable. Retry after 30 seconds. ");
                    Thread.Sleep(30 * 1000);
                    StaticObjects.GlobalDatabaseManager.CheckDatabase(true);
                    info = StaticObjects.GlobalDatabaseManager.DatabaseInformation;
                }
            }
            while (tryAgain);

            // From here on, every step that reads the settings sees the decided mode: language,
            // plugins, brand initialisation and background services.
            StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode = startInMaintenanceMode;
            
            // Set Language
            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode == false)
            {
                // The UI culture comes from the database's language setting. An unknown culture
                // name makes GetCultureInfo throw.
                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(info.Language);
                _log.InfoFormat("Language was set to [{0}]", Thread.CurrentThread.CurrentUICulture.DisplayName);
            }

            _log.Debug("Server startup: Starting app host");

            ServiceStack.Licensing.RegisterLicense("YOUR-SERVICESTACK-LICENSE-KEY");

            string registerHost = ConfigurationManager.AppSettings["RegisterHost"];
            string ipAdress = string.Empty;
            List<string> baseUrls = new List<string>();

            // With no RegisterHost setting, the server listens on "localhost" and also on the IPv6
            // loopback. With a configured host, only that host's URL is bound.
            if(string.IsNullOrEmpty(registerHost))
            {
                registerHost = "localhost";
                ipAdress = "[::1]";
            }
            
            StaticObjects.BaseUrl = string.Format("http://{0}:{1}/{2}/services/", registerHost, StaticObjects.CurrentSettings.CurrentBaseSettings.HttpPort, StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName);
            baseUrls.Add(StaticObjects.BaseUrl);
            if (!string.IsNullOrEmpty(ipAdress))
            {
                baseUrls.Add(string.Format("http://{0}:{1}/{2}/services/", ipAdress, StaticObjects.CurrentSettings.CurrentBaseSettings.HttpPort, StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName));
            }
			// Always uses localhost, whatever RegisterHost is set to.
			StaticObjects.LocalhostBaseUrl = string.Format("http://localhost:{0}/{1}/services/", StaticObjects.CurrentSettings.CurrentBaseSettings.HttpPort, StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName);
            
			_appHost = new AppListenerHost();
			// Init must come before Start, and Start binds every URL in baseUrls.
			_appHost.Init();
			_appHost.Start(baseUrls);

			_log.InfoFormat("Started cyravik.Server on {0}", StaticObjects.BaseUrl);

            BatchImportLogEventCatcher.ConfigureBatchImportLogEventCatcher();

			// Plugins load only after the listener is running. LoadPlugins does nothing in
			// maintenance mode.
			LoadPlugins();

            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode == false)
            {
                _log.InfoFormat("Initialize database for brand {0}", BrandManager.CurrentProfile.BrandName);
                // Brand-specific database initialisation runs only outside maintenance mode,
                // because in maintenance mode the database may be missing or outdated.
                ServerBrandManager.AppProfile.Initialisation();
            }

            // The newsfeed is fetched on a pool thread and not awaited, so startup returns true
            // without it.
            Task.Factory.StartNew(() =>
            {
                _log.Debug("Fetching newsfeed");
                var retrievedItems = NewsfeedHelper.RetrieveRssNewsfeed();
                _log.DebugFormat("Retrieved {0} news items from newsfeed", retrievedItems);
            });
		    
			return true;
		}

		/// <summary>
		/// Stop cyravik.Server Engine
		/// </summary>
		public void StopServer()
		{

			_log.InfoFormat("Stopping cyravik.Server [{0}]", Assembly.GetExecutingAssembly().GetName().Version);

			// Plugins are unloaded before the listener stops. The null check covers the case where
			// StartServer ended before creating the app host.
			UnloadPlugins();

			if (_appHost != null) _appHost.Stop();
		}

		/// <summary>
		/// Builds the task list from the Suppress flags in the settings and passes it to a
		/// BackgroundTaskComposite. The polling loop starts only outside maintenance mode; in
		/// maintenance mode the composite is still created, so StopBackgroundServices can call
		/// Cleanup on it.
		/// </summary>
		internal void StartBackgroundServices()
		{
			List<IServerBackgroundTask> serverBackgroundTasks = new List<IServerBackgroundTask>();
			
            // This flag is always true, so the session checker is always added.
            bool shouldStartSessionCheckerBackgroundTask = true;

            if (shouldStartSessionCheckerBackgroundTask)
				serverBackgroundTasks.Add(new SessionCheckerBackgroundTask());

            bool shouldStartObjectBackgroundTask = !StaticObjects.CurrentSettings.CurrentBaseSettings.SuppressObjectBackgroundTask;
			if (shouldStartObjectBackgroundTask)
                serverBackgroundTasks.Add(new ObjectBackgroundTask());


            bool shouldStartSecurityBackgroundTask = !StaticObjects.CurrentSettings.CurrentBaseSettings.SuppressSecurityBackgroundTask;
			if (shouldStartSecurityBackgroundTask)
            {
				serverBackgroundTasks.Add(new SecurityBackgroundTask());
                serverBackgroundTasks.Add(new AccessRuleUpdateBackgroundTask());
            }
				
            
            // Suppressing the indexer still adds the index reader task, so either the collector
            // and writer or the reader is present.
            bool shouldStartIndexerBackgroundTasks = !StaticObjects.CurrentSettings.CurrentBaseSettings.SuppressIndexerBackgroundTask;
			if (shouldStartIndexerBackgroundTasks)
            {
                serverBackgroundTasks.Add(new IndexDataCollectorBackgroundTask());
                serverBackgroundTasks.Add(new IndexWriterBackgroundTask());
            }
            else
            {
                serverBackgroundTasks.Add(new IndexReaderBackgroundTask());
            }



            bool shouldStartWorkflowPollerBackgroundTask = !StaticObjects.CurrentSettings.CurrentBaseSettings.SuppressWorkflowPollerBackgroundTask;
			// The workflow task is always added; the suppress flag is passed to it rather than
			// leaving it out.
			serverBackgroundTasks.Add(new WorkflowBackgroundTask(shouldStartWorkflowPollerBackgroundTask));

            bool shouldStartDigitalSignatureBackgroundTask = !StaticObjects.CurrentSettings.CurrentBaseSettings.SuppressDigitalSignatureBackgroundTask;
            if (shouldStartDigitalSignatureBackgroundTask)
            {
                serverBackgroundTasks.Add(new DigitalSignatureBackgroundTask());
            }

            serverBackgroundTasks.Add(new RecentActivityWriterBackgroundTask());

            serverBackgroundTasks.Add(new BatchImportQueueBackgroundTask());

            bool shouldStartServerEventsBackgroundTask = !StaticObjects.CurrentSettings.CurrentBaseSettings.SuppressServerEventsBackgroundTask;
            if (shouldStartServerEventsBackgroundTask)
            {
                serverBackgroundTasks.Add(new ServerEventsBackgroundTask());
            }
            serverBackgroundTasks.Add(new MaintenanceBackgroundTask());
            serverBackgroundTasks.Add(new FulltextPropertyWriterBackgroundTask());
            

			// The array is registered so the container can inject it when it resolves the
			// auto-wired composite in the next step.
			_appHost.Container.Register<IServerBackgroundTask[]>(serverBackgroundTasks.ToArray());

            _appHost.Container.RegisterAutoWired<BackgroundTaskComposite>();
            BackgroundTaskComposite taskComposite = _appHost.Container.Resolve<BackgroundTaskComposite>();


            _backgroundServicesHost = new BackgroundServicesHost(taskComposite);

            // The maintenance command check runs only after the background loop has started, and
            // never in maintenance mode.
            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode == false)
            {
                _backgroundServicesHost.StartBackgroundServices();
                MaintenanceCommandStarter starter = new MaintenanceCommandStarter();
                starter.CheckAndStartMaintenanceCommands();
            }
            else
            {
                _log.Warn("Starting server in maintenance mode");
            }
		}

        /// <summary>
        /// Safe to call before StartBackgroundServices has run, including from the licence handler.
        /// </summary>
        internal void StopBackgroundServices()
        {
            if (_backgroundServicesHost == null)
                return;
            _backgroundServicesHost.StopBackgroundServices();
        }

		/// <summary>
		/// The plugin kinds load in a fixed order. For most kinds, loading through PluginLoader is
		/// followed by the matching helper that runs the loaded plugins.
		/// </summary>
		internal void LoadPlugins()
		{
            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode == false)
            {
                PluginLoader pl = new PluginLoader();
                pl.LoadSystemLinkPlugins();
                pl.LoadWorkflowActionPlugins();

                pl.LoadAuthenticationModulePlugins();
                AuthenticationModulePluginHelper.LoadAndRunAuthenticationModules();

                pl.LoadOperationPlugins();
                OperationPluginHelper.LoadAndRunOperationPlugins();

                pl.LoadBatchImportScriptPlugins();

                pl.LoadServiceExtensionPlugins();
                ServiceExtensionPluginHelper.LoadAndRunServiceExtensionPlugins();

                pl.LoadLookupPlugins();
                LookupPluginHelper.LoadAndRunLookupPlugins();

                pl.LoadTwoFactorAuthenticationPlugins();
                TwoFactorAuthenticationPluginHelper.LoadAndRunTwoFactorAuthenticationPlugins();

                pl.LoadCloudServiceGatewayPlugins();
                CloudServiceGatewayPluginHelper.LoadAndRunCloudServiceGatewayPlugins();
            }
		}
		/// <summary>
		/// Only service extension plugins are unloaded, and only when the current settings say the
		/// server is not in maintenance mode.
		/// </summary>
		internal void UnloadPlugins()
		{
			if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode == false)
			{
				ServiceExtensionPluginHelper.UnloadServiceExtensionPlugins();
			}
		}

        /// <summary>
        /// None only logs the message. TerminateProcess stops the background tasks and the server,
        /// then ends the process in a way that suits how it runs. Other actions are ignored.
        /// </summary>
        private void LicenseInfo_OnLicenseInfoUpdate(object sender, LicenseInfo.LicenseInfoUpdateEventArgs e)
        {
            if(e.ActionToRun == LicenseInfo.LicenseAction.None)
            {
				_log.Info(e.Message);
            }
            else if(e.ActionToRun == LicenseInfo.LicenseAction.TerminateProcess)
            {
                _log.Error(e.Message);
                // Background tasks are stopped before the server, as in the normal shutdown.
                StopBackgroundServices();
                StopServer();
                if (StaticObjects.CurrentSettings.StartAsService)
                {
                    if(PlatformHelper.IsLinux)
                    {
                        System.Environment.Exit(0);
                    }
                    else
                    {
                        // A Windows service is stopped through ServiceBase rather than by exiting
                        // the process. Linux daemons and console runs exit with code 0.
                        if (Program.DvService != null)
                            Program.DvService.Stop();
                    }
                }
                else
                {
                    System.Environment.Exit(0);
                }
            }
		}
	}
}
