/*
 * Entry point for the server process. It sets up log4net, reads the settings into
 * StaticObjects.CurrentSettings and applies the brand's colour rules. It then runs the engine in
 * one of three ways: as a Linux daemon waiting for SIGINT or SIGTERM, as a Windows service through
 * ServiceBase, or interactively until Return is pressed. In every mode the server is started
 * before the background services, and the background services are stopped before the server.
 */
using System;
using System.ServiceProcess;
using System.IO;
using System.Reflection;
using cyravik.Branding;
using cyravik.Services.Branding;
using log4net;
using log4net.Config;
using ServiceStack.Logging.Log4Net;
using Mono.Unix;
using Mono.Unix.Native;
using cyravik.Services.Common;
using cyravik.Services.Helper;

namespace cyravik.Server
{
    /// <summary>
    /// Main class
    /// </summary>
	internal static class Program
	{
		/// <summary>
		/// One engine instance serves every start mode. It is created only after the settings are
		/// loaded, because the engine reads them.
		/// </summary>
		private static ServiceHost _serviceHost = null;
        private static dvService _dvService = null;

        /// <summary>
        /// Stays null unless the process runs as a Windows service; the licence handler uses it to
        /// stop the service.
        /// </summary>
        internal static dvService DvService
        {
            get { return Program._dvService; }
        }
        /// <summary>
        /// Logger
        /// </summary>
        private static ILog _log = LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// Start cyravik.Server
        /// </summary>
        static void Main(string[] args)
        {
            // Read configuration
            String logConfigPath = Assembly.GetExecutingAssembly().Location + ".log4net";
            
            // The log4net config sits beside the executable, as "<assembly path>.log4net", and
            // ConfigureAndWatch reloads it when the file changes.
            LogHelper.PrepareLogFolder(logConfigPath);
            XmlConfigurator.ConfigureAndWatch(new FileInfo(logConfigPath)); //log4net
            // Routes ServiceStack's own logging into the same log4net configuration.
            ServiceStack.Logging.LogManager.LogFactory = new Log4NetFactory();

            _log.InfoFormat("Initializing cyravik.Server [{0}]", Assembly.GetExecutingAssembly().GetName().Version);
            // This must come before the engine is created, because StartServer and the background
            // services read StaticObjects.CurrentSettings.
            StaticObjects.CurrentSettings = new ConfigReader().ReadConfiguration(args);
            

            // With custom colours allowed, only empty colours take the brand values. Without it,
            // the brand colours always replace the configured ones.
            if (ServerBrandManager.GlobalProfile.Restrictions.AllowCustomColors)
            {
                if (String.IsNullOrEmpty(StaticObjects.CurrentSettings.CurrentBaseSettings.Color1))
                {
                    StaticObjects.CurrentSettings.CurrentBaseSettings.Color1 = ServerBrandManager.GlobalProfile.ProductColor1;
                }

                if (String.IsNullOrEmpty(StaticObjects.CurrentSettings.CurrentBaseSettings.Color2))
                {
                    StaticObjects.CurrentSettings.CurrentBaseSettings.Color2 = ServerBrandManager.GlobalProfile.ProductColor2;
                }
            }
            else
            {
                StaticObjects.CurrentSettings.CurrentBaseSettings.Color1 = ServerBrandManager.GlobalProfile.ProductColor1;
                StaticObjects.CurrentSettings.CurrentBaseSettings.Color2 = ServerBrandManager.GlobalProfile.ProductColor2;
            }

			// Start cyravik.Server Engine
			_serviceHost = new ServiceHost();

            // Check how to start
			if (StaticObjects.CurrentSettings.StartAsService)
			{
                // On Linux the Windows service path is not used. The engine is started directly
                // and the process stays alive until a termination signal arrives.
                if (PlatformHelper.IsLinux)
                {
                    // Workaround for NetFramework 4.8: Windows Service and Linux Daemon will not have same startup parameters so we have to switch at this point
                    if(!_serviceHost.StartServer())
                        return;
                    
                    _serviceHost.StartBackgroundServices();
                

                    UnixSignal[] signals = new UnixSignal[]
                    {
                        new UnixSignal(Mono.Unix.Native.Signum.SIGINT),
                        new UnixSignal(Mono.Unix.Native.Signum.SIGTERM),
                    };

                    bool mustExit = false;

                    while (!mustExit)
                    {
                        // WaitAny returns the index of the signal that fired. A signal counts only
                        // if its index is in range and IsSet confirms it; anything else waits
                        // again.
                        int id = UnixSignal.WaitAny(signals);

                        if (id >= 0 && id < signals.Length)
                        {
                            if (signals[id].IsSet)
                                mustExit = true;

                        }
                    }

                    // Background tasks are stopped before the server so they stop working before
                    // the app host is shut down.
                    _serviceHost.StopBackgroundServices();
					_serviceHost.StopServer();

                }
                else
                {
                    _dvService = new dvService(_serviceHost);
                    ServiceBase[] servicesToRun = new ServiceBase[] { _dvService };
                    // Run blocks until the service stops. Start and stop are handled by
                    // dvService.OnStart and OnStop.
                    ServiceBase.Run(servicesToRun);
                }
                
			}
			else
            {
                // Workaround for NetFramework 4.8: Moved into else if, must be started before background so SystemInformation can be collected.
                if (!_serviceHost.StartServer())
                    return;
                
                _serviceHost.StartBackgroundServices();
                
				Console.WriteLine("cyravik Server started on port {0}. Press RETURN to exit", 
					StaticObjects.CurrentSettings.CurrentBaseSettings.HttpPort);
				Console.WriteLine();
				// The server runs until the user presses Return; then the shutdown runs in the
				// same order as on Linux.
				Console.ReadLine();

				_serviceHost.StopBackgroundServices();
				_serviceHost.StopServer();

			}
			

		}
    }
}
