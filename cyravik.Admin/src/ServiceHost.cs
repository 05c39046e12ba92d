/*
 * Brings up the admin web listener and its background tasks. StartServer waits for WMI on
 * non-Linux hosts, detects Azure once and stores the answer in the shared settings, builds the
 * listen URLs and starts an AppListenerHost. StartBackgroundServices registers its tasks in that
 * host's container, so it must run after StartServer. Stopping goes in reverse order: background
 * services first, then the listener. Apart from the WMI information task, exceptions propagate to
 * the caller.
 */
using System;
using System.Configuration;
using System.ServiceProcess;
using System.Reflection;
using log4net;
using log4net.Config;
using System.Collections.Generic;
using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Helpers;
using cyravik.AdminContract.Configuration;
using System.Linq;
using cyravik.AdminContract.Dto;
using cyravik.Admin.Data;
using System.Threading;
using System.Threading.Tasks;
using cyravik.AdminContract.Operations;
using ServiceStack;
using log4net.Core;
using cyravik.Admin.Logic.CronJobs;
using cyravik.Licensing;

namespace cyravik.Admin {
	public class ServiceHost 
	{
        private AppListenerHost _appHost = null;
        private BackgroundServicesHost _backgroundServicesHost = null;

        static log4net.ILog _log = LogManager.GetLogger("cyravik.Admin");

		public bool StartServer()
		{
            ServiceStack.Licensing.RegisterLicense("YOUR-SERVICESTACK-LICENSE-KEY");

            // wait until wmi is available and read processor id
            if(!PlatformHelper.IsLinux)
            {
                string processorId;
                // Retries every five seconds with no upper limit, so StartServer blocks until WMI
                // answers. On failure the out value holds the details that get logged.
                while (!WmiHelper.GetProcessorId(out processorId))
                {
                    _log.WarnFormat("Could not read from WMI. Retry in 5 seconds. Details:{0}", processorId);
                    System.Threading.Thread.Sleep(5000);
                }
                _log.Info("WMI Connection successful");

                // Waits for system information in the background and logs it. Any exception is
                // discarded so that startup is not held up.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        _log.Info(WmiHelper.WaitForSystemInformation());
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }

            // check if machine is running in azure
            if (!Program.CurrentSettings.CurrentBaseSettings.RunningInAzure.HasValue)
            {
                // Detection runs only while the setting has no value. The result is stored in the
                // shared settings, so later calls skip it.
                _log.Info("Trying to detect possible azure environment.");
                Program.CurrentSettings.CurrentBaseSettings.RunningInAzure = cyravik.Licensing.ActivationDetails.RunningInAzure();
            }

            // An unset value counts as false.
            bool isRunningInAzure = Program.CurrentSettings.CurrentBaseSettings.RunningInAzure.HasValue && Program.CurrentSettings.CurrentBaseSettings.RunningInAzure.Value;
            if(isRunningInAzure)
            {
                _log.Info("Maschine is running " + (isRunningInAzure ? "" : "not ") + "in azure.");
            }

            Common.MappingHelper.CreateMappings();

		    string registerHost = ConfigurationManager.AppSettings["RegisterHost"];
            string registerHostIp6 = string.Empty;
            List<string> baseDirs = new List<string>();

            // Example: with no RegisterHost, HttpPort 8080 and alias admin, two bases are
            // registered, one for localhost and one for [::1], both on port 8080 under
            // /admin/services/. A configured RegisterHost yields a single base for that host.
            if (string.IsNullOrEmpty(registerHost))
            {
				// we listen on any address but we register our certificate with 'localhost'
                registerHost = "localhost";
                registerHostIp6 = "[::1]";
            }

			// Add admin page with default alias before adding the first url base
			baseDirs.Add(string.Format("http://{0}:{1}/{2}/services/",
                registerHost,
                Program.CurrentSettings.CurrentBaseSettings.HttpPort,
                Program.CurrentSettings.CurrentBaseSettings.HttpsAliasName));

            if (!string.IsNullOrEmpty(registerHostIp6))
            {
                baseDirs.Add(string.Format("http://{0}:{1}/{2}/services/",
                    registerHostIp6,
                    Program.CurrentSettings.CurrentBaseSettings.HttpPort,
                    Program.CurrentSettings.CurrentBaseSettings.HttpsAliasName));
            }

            // The host is kept in a field because StopServer disposes it and
            // StartBackgroundServices uses its container.
            _appHost = new AppListenerHost();
            _appHost.Init();
            _appHost.Start( baseDirs );

            _log.InfoFormat("Started cyravik.Admin on {0}", baseDirs.Join(", "));

            // trigger all cron jobs
            CronJobManager.Instance.GetCronJobs();

            // This is the only return; any failure above throws rather than returning false.
            return true;
        }

		public void StopServer()
		{
            _log.InfoFormat("Stopping cyravik.Admin [{0}]", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // The host is null when StartServer never got as far as creating it.
            if ( _appHost != null )
            {
                _appHost.Stop();
                _appHost.Dispose();
            }
        }

        internal void StartBackgroundServices()
        {
            // Session and product checks always run. The performance and HTTPS tasks are added
            // unless the matching Suppress setting is true.
            var backgroundTasks = new List<IServerBackgroundTask> {
                new SessionCheckerBackgroundTask(),
                new ProductCheckerBackgroundTask()
            };

            if(!Program.CurrentSettings.CurrentBaseSettings.SuppressPerformanceBackgroundTask)
            {
                backgroundTasks.Add(new PerformanceBackgroundTask());
            }

            if (!Program.CurrentSettings.CurrentBaseSettings.SuppressHttpsBackgroundTask)
                backgroundTasks.Add(new HttpsBackgroundTask() {HttpPort = Program.CurrentSettings.CurrentBaseSettings.HttpPort, HttpInfoPort = Program.CurrentSettings.CurrentBaseSettings.HttpPort, HttpsPort = Program.CurrentSettings.CurrentBaseSettings.HttpsPort, HttpsCertFile = Program.CurrentSettings.CurrentBaseSettings.CrtFile, HttpsKeyFile = Program.CurrentSettings.CurrentBaseSettings.KeyFile, SupportDeprecatedTLS= Program.CurrentSettings.CurrentBaseSettings.SupportDeprecatedTLS });

            // register all available background tasks
            _appHost.Container.Register<IServerBackgroundTask[]>(backgroundTasks.ToArray());
            
            // The task array is registered before the composite is auto-wired and resolved, so it
            // is already in the container when the composite is built.
            _appHost.Container.RegisterAutoWired<BackgroundTaskComposite>();
            var taskComposite = _appHost.Container.Resolve<BackgroundTaskComposite>();
            
            _backgroundServicesHost = new BackgroundServicesHost(taskComposite);
            _backgroundServicesHost.StartBackgroundServices();
        }

        internal void StopBackgroundServices()
        {
            // This is null when StartBackgroundServices was never reached, for example after a
            // startup failure.
            if (_backgroundServicesHost == null)
                return;

            _backgroundServicesHost.StopBackgroundServices();
        }
    }
}
