/*
 * Starts the admin process. It builds the settings from the command-line arguments, sets up
 * log4net and the outgoing HTTPS rules, and reads the product configuration unless it is running
 * the initial setup. It then either runs the shared ServiceHost until told to stop, or only writes
 * a basic configuration. The start mode decides how the host lives: as a Linux process waiting for
 * signals, as a Windows service, or as a console session that ends on RETURN. Restart reuses the
 * same static host and settings, so it only works after Main has created them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using System.ServiceProcess;
using System.Diagnostics;
using System.Threading;
using log4net;
using log4net.Config;
using cyravik.Admin.Helpers;
using cyravik.AdminContract.Configuration;
using ServiceStack.Logging;
using ServiceStack;
using Mono.Unix;
using Mono.Unix.Native;
using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Logic.CronJobs;
using System.Security.AccessControl;
using cyravik.Admin.Data;
using System.Linq;

namespace cyravik.Admin
{
    public static class Program
    {
        /// <summary>
        /// Created once in Main and used by Restart, so calling Restart before Main reaches that
        /// point would fail on a null host.
        /// </summary>
        public static ServiceHost _serviceHost = null;
        static AdminService _adminService = null;

        static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Admin");

        /// <summary>
        /// Built in Main from the process arguments. Restart and the web services read and change
        /// it, for example Web_LoginService reads the HTTPS alias and colors from it.
        /// </summary>
        public static clsSettings CurrentSettings{ get; set; }

        /// <summary>
        /// Runs the whole stop, reload and start cycle on a task that nobody waits for, so the
        /// caller returns at once. Any exception from the reload is never awaited and ends up in
        /// TaskScheduler_UnobservedTaskException.
        /// </summary>
        internal static void Restart()
        {
            Task restartTask= Task.Factory.StartNew(() =>
                                    {
                                        // Waits two seconds before stopping the server, so the
                                        // request that triggered the restart gets time to finish.
                                        Thread.Sleep(2000);
                                        _serviceHost.StopBackgroundServices();
                                        _serviceHost.StopServer();

                                        try
                                        {
                                            CurrentSettings.CurrentBaseSettings = ProductConfigurationHelper.ReadProductConfiguration();
                                            // Overwrites the NeedsRestart value read from disk
                                            // with a fixed past date before the configuration is
                                            // written back.
                                            CurrentSettings.CurrentBaseSettings.NeedsRestart = new DateTime(2000, 1, 1);

                                            // The same color rules as in Main. With custom colors
                                            // allowed, only empty colors get the brand colors.
                                            // Without them, both are always replaced by the brand
                                            // colors.
                                            if (Branding.AdminBrandManager.GlobalProfile.Restrictions.AllowCustomColors)
                                            {
                                                if (string.IsNullOrEmpty(CurrentSettings.CurrentBaseSettings.Color1))
                                                {
                                                    CurrentSettings.CurrentBaseSettings.Color1 = Branding.AdminBrandManager.GlobalProfile.ProductColor1;
                                                }

                                                if (string.IsNullOrEmpty(CurrentSettings.CurrentBaseSettings.Color2))
                                                {
                                                    CurrentSettings.CurrentBaseSettings.Color2 = Branding.AdminBrandManager.GlobalProfile.ProductColor2;
                                                }
                                            }
                                            else
                                            {
                                                CurrentSettings.CurrentBaseSettings.Color1 = Branding.AdminBrandManager.GlobalProfile.ProductColor1;
                                                CurrentSettings.CurrentBaseSettings.Color2 = Branding.AdminBrandManager.GlobalProfile.ProductColor2;
                                            }

                                            ProductConfigurationHelper.WriteProductConfiguration(CurrentSettings.CurrentBaseSettings, false);

                                            // clear currently loaded products
                                            foreach (var product in Logic.InstalledProducts.BusinessInstalledProducts.CurrentInstalledProducts.Values)
                                            {
                                                // Every loaded product is disposed before the
                                                // dictionary is cleared, so the cleared entries
                                                // release what they hold.
                                                product.Dispose();
                                            }
                                            Logic.InstalledProducts.BusinessInstalledProducts.CurrentInstalledProducts.Clear();
                                        }
                                        finally
                                        {
                                            // The finally block starts the server and background
                                            // services again even when reading or writing the
                                            // configuration failed. The host therefore comes back
                                            // up either way.
                                            Thread.Sleep(2000);

                                            _serviceHost.StartServer();
                                            _serviceHost.StartBackgroundServices();
                                        }
                                    });
        }
         

        static void Main(string[] args)
        {
            // startet den Debugger um Debug-Informationen anzuzielen
            FileInfo entryAssemblyFile = new FileInfo(Assembly.GetEntryAssembly().Location);
            // Only a build run from a folder named "Debug" asks to attach a debugger.
            if(entryAssemblyFile.Directory.Name == "Debug")
            {
                System.Diagnostics.Debugger.Launch();
            }
            CurrentSettings = new clsSettings(args);

            
            // The log4net configuration sits next to the assembly with ".log4net" appended to its
            // full path.
            string log4netConfigFile = Assembly.GetExecutingAssembly().Location + ".log4net";
            // True everywhere except on Linux. It is only used to decide whether a missing log4net
            // file gets a default one.
            bool checkFileAcl = !Helpers.PlatformHelper.IsLinux;

            // create a default config if file does not exist
            if (checkFileAcl)
            {
                // In initial setup mode no default file is written.
                if (!File.Exists(log4netConfigFile) && CurrentSettings.CurrentStartMode != clsSettings.StartMode.InitialSetup)
                {
                    // Builds a Windows-style path for the log file. For a normalized product name
                    // "X" this gives "${AppData}\X\logs\X.Admin\X.Admin.exe".
                    string defaultLogExtensionFile= "${AppData}\\";
                    defaultLogExtensionFile += Branding.AdminBrandManager.GlobalProfile.NormalizedProductName +"\\logs\\";
                    defaultLogExtensionFile += Branding.AdminBrandManager.GlobalProfile.NormalizedProductName +".Admin\\";
                    defaultLogExtensionFile += Branding.AdminBrandManager.GlobalProfile.NormalizedProductName +".Admin.exe";
                    
                    Log4NetConfigHelper.WriteLog4NetConfig(log4netConfigFile, defaultLogExtensionFile, AdminContract.Common.dvProductType.Full, "INFO");
                }
            }
            LogHelper.PrepareLogFolder(log4netConfigFile);
            

            // create fileinfo
            FileInfo configFileInfo = new FileInfo(log4netConfigFile);
            // load the config file
            XmlConfigurator.ConfigureAndWatch(configFileInfo);

            _log.Info("Initializing cyravik.Admin");

            // Registered before any background work starts, so faults in tasks nobody awaits, such
            // as the Restart task, are logged.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
             

            // Validate Server Certificates & use Tls12
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            // Outgoing certificates are accepted only when validation reports no policy errors.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 ;


            // try to read product configuration
            if (CurrentSettings.CurrentStartMode != clsSettings.StartMode.InitialSetup)
            {
                // A missing configuration ends the process here, before any color or host setup
                // touches a null CurrentBaseSettings.
                CurrentSettings.CurrentBaseSettings = ProductConfigurationHelper.ReadProductConfiguration();
                if (CurrentSettings.CurrentBaseSettings == null)
                {
                    _log.Error("Could not find configuration file. Initial configuration required. Usage: cyravik.Admin / httpPort:nn0 / httpsPort:nn1");
                    return;
                }
            }

            if (CurrentSettings.UsingDebugFolder)
            {
                Console.WriteLine("Using debug base folder: {0}", CurrentSettings.BaseFolder);
            }

            // Applies the brand color rule once at start, before any web page reads the colors.
            if (Branding.AdminBrandManager.GlobalProfile.Restrictions.AllowCustomColors)
            {
                if (string.IsNullOrEmpty(CurrentSettings.CurrentBaseSettings.Color1))
                {
                    CurrentSettings.CurrentBaseSettings.Color1 = Branding.AdminBrandManager.GlobalProfile.ProductColor1;
                }

                if (string.IsNullOrEmpty(CurrentSettings.CurrentBaseSettings.Color2))
                {
                    CurrentSettings.CurrentBaseSettings.Color2 = Branding.AdminBrandManager.GlobalProfile.ProductColor2;
                }
            }
            else
            {
                CurrentSettings.CurrentBaseSettings.Color1 = Branding.AdminBrandManager.GlobalProfile.ProductColor1;
                CurrentSettings.CurrentBaseSettings.Color2 = Branding.AdminBrandManager.GlobalProfile.ProductColor2;
            }

            _serviceHost = new ServiceHost();
            // Service mode runs on both platforms but is driven differently: by Unix signals on
            // Linux, by the Windows service control manager elsewhere.
            if (CurrentSettings.CurrentStartMode == clsSettings.StartMode.Service)
            {
                if (clsHelper.IsLinux)
                {
                    // handle linux commands
                    _serviceHost.StartServer();
                    _serviceHost.StartBackgroundServices();

                    // Only SIGINT and SIGTERM end the process.
                    UnixSignal[] signals = new UnixSignal[] {
					    new UnixSignal (Signum.SIGINT), 
					    new UnixSignal (Signum.SIGTERM), 		
					};

                    bool exit = false;
                    while (!exit)
                    {
                        // WaitAny returns the index of the signal that fired. An index outside the
                        // array, or a signal that is not set, just loops and waits again.
                        int id = UnixSignal.WaitAny(signals);

                        if (id >= 0 && id < signals.Length)
                        {
                            if (signals[id].IsSet)
                                exit = true;
                        }
                    }
                    // Background services are stopped before the server, the reverse of the start
                    // order.
                    _serviceHost.StopBackgroundServices();
                    _serviceHost.StopServer();
                }
                else
                {
                    _adminService = new AdminService(_serviceHost);
                    ServiceBase[] ServicesToRun;
                    ServicesToRun = new ServiceBase[]
                    {
                        _adminService
                    };
                    // Hands control to the Windows service control manager and blocks until the
                    // service stops.
                    ServiceBase.Run(ServicesToRun);
                }
            }
            else if (CurrentSettings.CurrentStartMode == clsSettings.StartMode.InteractiveService)
            {
                _serviceHost.StartServer();
                _serviceHost.StartBackgroundServices();

                Console.WriteLine("cyravik Admin started...");
                // The printed URL uses only the HTTPS alias and the HTTPS port.
                Console.WriteLine("https://localhost:{2}/{1}/services/web", CurrentSettings.CurrentBaseSettings.HttpPort,
                    CurrentSettings.CurrentBaseSettings.HttpsAliasName, CurrentSettings.CurrentBaseSettings.HttpsPort);
                Console.WriteLine("Press RETURN to exit");
                Console.ReadLine();
                Console.WriteLine();

                _serviceHost.StopBackgroundServices();
                _serviceHost.StopServer();
            }
            else if (CurrentSettings.CurrentStartMode == clsSettings.StartMode.InitialSetup)
            {
                // If either port is 0, nothing is written and the process ends.
                if (CurrentSettings.CurrentBaseSettings.HttpPort == 0 || CurrentSettings.CurrentBaseSettings.HttpsPort == 0)
                {
                    Console.WriteLine("Error while writing intial setup. All port values must be specified!");
                    Console.WriteLine("Usage:");
                    Console.WriteLine("cyravik.Admin /httpPort:nn0 /httpsPort:nn1");
                    Console.WriteLine("Process will be terminated.");
                    return;
                }
                else
                {
                    // The configuration written by the initial setup has the performance
                    // background task switched off.
                    CurrentSettings.CurrentBaseSettings.SuppressPerformanceBackgroundTask = true;
                    ProductConfigurationHelper.WriteProductConfiguration(CurrentSettings.CurrentBaseSettings, false);

                    Console.WriteLine("Written basic configuration (http: {0} / https: {1} ).", CurrentSettings.CurrentBaseSettings.HttpPort, CurrentSettings.CurrentBaseSettings.HttpsPort);
                    Console.WriteLine("Exiting.");
                    
                    Console.WriteLine();
                }
            }
        }

        /// <summary>
        /// Logs the exception and marks it observed.
        /// </summary>
        static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // write to log
            _log.Error("Unhandled Exception was thrown.", e.Exception);

            // prevent application from being terminated - no termination occurs if this is not called
            e.SetObserved();
        }
    }
}
