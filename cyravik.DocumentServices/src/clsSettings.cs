/*
 * Builds runtime settings and starts the document services host in one of three modes. Main sets
 * up logging and the extractor probe path, then builds clsSettings from the product configuration
 * and the command line. It then runs the host as a Windows service, as a Unix process waiting for
 * SIGINT or SIGTERM, or interactively until Enter is pressed. dvDocumentServicesService adapts the
 * host to the service control manager, starting it on a background task and stopping the service
 * when startup fails. Program exposes the settings statically so other code, such as the license
 * reader, can read them.
 */
using ServiceStack.Text;

using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Common;

using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace cyravik.DocumentServices
{
    internal class clsSettings
    {
        #region Constructors

        /// <summary>
        /// Creats a new object and parses the commandline for supported parameters
        /// </summary>
        /// <param name="args">executable arguments</param>
        /// <remarks>
        /// Supported commandline parameters:
        /// {- or /}[I|Interactive]
        /// </remarks>
        internal clsSettings(string[] args)
        {
            // A missing product configuration falls back to a default dto, so the reads below need
            // no null checks.
            var pConfig = ProductConfigurationHelper.ReadProductConfiguration();
            if (pConfig == null)
                pConfig = new AdminContract.Dto.dtoProductConfiguration();

            SelectedDatabaseEngine = pConfig.ConnectionDatabaseEngine;
            ConnectionString = pConfig.ConnectionString;
            RunDailyOptimizer = !pConfig.SuppressDailyOptimizeBackgroundTask;
            SuppressPreviewFileStorage = pConfig.SuppressPreviewFileStorage;
            SkipPageRotation = pConfig.SkipPageRotation;
            // A null RunningInAzure counts as false.
            RunningInAzure = pConfig.RunningInAzure.HasValue ? pConfig.RunningInAzure.Value : false;
            
            // With any arguments present, StartAsService starts as false, so the process runs
            // interactively unless an argument below sets it to true.
            if (args == null || args.Length == 0) //no commandline parameters, so start as service
                this.StartAsService = true;
            else
            {
                foreach (string param in args)
                {
                    string curParam = param;
                    // Strips all leading slashes and dashes but keeps at least one character, e.g.
                    // "--I" becomes "I" and a lone "/" stays.
                    while (curParam.Length > 1 && (curParam.StartsWith("/") || curParam.StartsWith("-")))
                        curParam = curParam.Remove(0, 1);

                    // An '=' wins over ':', and a separator at index 0 is ignored, so "=x" is
                    // treated as a plain switch.
                    int sepPos = 0;
                    int tempPos = curParam.IndexOf("=");
                    if (tempPos > 0)
                        sepPos = tempPos;
                    else
                    {
                        tempPos = curParam.IndexOf(":");
                        if (tempPos > 0)
                            sepPos = tempPos;
                    }

                    if (sepPos > 0)
                    {
                        string left = curParam.Substring(0, sepPos);
                        string right = curParam.Substring(sepPos + 1);
                        switch (left.ToUpper())
                        {
                            case "I":
                            case "INTERACTIVE":
                                // The value is inverted into StartAsService, e.g.
                                // "-Interactive=false" gives service mode and "/I:true" gives
                                // interactive mode. Convert.ToBoolean throws on text other than
                                // true or false.
                                this.StartAsService = !Convert.ToBoolean(right);
                                break;
                        }
                    }
                    else
                    {
                        // Unknown switches are ignored in both branches.
                        switch (curParam.ToUpper())
                        {
                            case "I":
                            case "INTERACTIVE":
                                this.StartAsService = false;
                                break;
                        }
                    }
                }//for each parameter
            }
        }

      #endregion

      #region Properties

        internal bool StartAsService { get; private set; }
        internal dvDatabaseEngine SelectedDatabaseEngine { get; private set; }
        internal string ConnectionString { get; private set; }
        internal string LicenseKey { get; private set; }
        internal bool RunDailyOptimizer { get; private set; }
        internal bool SuppressPreviewFileStorage { get; private set; }
        internal bool RunOcrInProcess { get; private set; }
        internal bool SkipPageRotation { get; private set; }
        internal bool RunningInAzure { get; private set; }

        /// <summary>
        /// ExtractorPluginDirectory is added to the assembly probe path in Main.
        /// </summary>
        public static string ExtractorPluginDirectory { get { return "Extractors"; } }
        public static string ExtractorDLLPattern { get { return "*Extractor.dll"; } }
        #endregion
    }

    #region Program

    /// <summary>
    /// Service wrapper around DocumentServicesHost. The ServiceName set in InitializeComponent is
    /// replaced right after with the application name.
    /// </summary>
    public class dvDocumentServicesService : System.ServiceProcess.ServiceBase
    {
        private DocumentServicesHost _serviceHost;

        public dvDocumentServicesService(DocumentServicesHost serviceHost)
        {
            InitializeComponent();
            this.ServiceName = clsHelper.GetApplicationName();
            _serviceHost = serviceHost;
        }

        protected override void OnStart(string[] args)
        {
            // Startup runs on a task so OnStart returns quickly to the service control manager
            // while the server starts.
            Task.Factory.StartNew(() =>
            {
                bool startupResult = false;
                try
                {
                    startupResult = _serviceHost.StartServer();

                }
                catch (Exception ex)
                {
                    clsHelper.WriteEventLogEntry(
                        string.Format("Could not start 'document services' service. Details: {0}", ex.ToString()),
                        System.Diagnostics.EventLogEntryType.Error);
                }
                
                if (!startupResult)
                {
                    // Clearing the host before Stop makes the resulting OnStop return early
                    // instead of stopping a server that never started.
                    _serviceHost = null;
                    Stop();
                }
            });
        }

        protected override void OnStop()
        {
            if (_serviceHost == null)
                return;
            try
            {
                _serviceHost.StopServer();

            }
            catch (Exception ex)
            {
                // Stop errors are logged and not rethrown.
                clsHelper.WriteEventLogEntry(
                    string.Format("Could not stop 'document services' service. Details: {0}", ex.ToString()),
                    System.Diagnostics.EventLogEntryType.Warning);
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "dvService";
        }

        #endregion
    }
    #endregion
    internal static class Program
    {
        static clsSettings _settings = null;
        static dvDocumentServicesService _dvDocumentServices = null;
        private static DocumentServicesHost _host = null;
        static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.DocumentServices");
        #region Initialization

        public static clsSettings ProgramSettings { get { return _settings; } }
        public static dvDocumentServicesService DvDocumentServicesService { get { return _dvDocumentServices; } }
        #endregion

        #region Methods

        /// <summary>
        /// Main entry point for program function
        /// </summary>
        private static void Main(string[] args)
        {
            // log settings
            var configFile = System.Reflection.Assembly.GetExecutingAssembly().Location + ".log4net";
            // The log4net config path is the assembly path plus ".log4net". Without that file,
            // logging stays unconfigured and old files are not rolled.
            var logConfigFile = new FileInfo(configFile);
            if (logConfigFile.Exists)
            {
                //If a backup of the log file still exists while starting, move it for later use and reset the current log file.
                cyravik.DocumentServices.Helper.LogHelper.PrepareLogFolder(configFile);
                // Configured after PrepareLogFolder so the appenders open files that were just
                // moved aside. The watch reloads settings when the config file changes.
                log4net.Config.XmlConfigurator.ConfigureAndWatch(logConfigFile);
            }

            // Lets the runtime probe the Extractors subfolder for plugin assemblies.
            AppDomain.CurrentDomain.AppendPrivatePath(clsSettings.ExtractorPluginDirectory);

            //first of all initialize parameter passing  
            _settings = new clsSettings(args);


            _host = new DocumentServicesHost();
            if (_settings.StartAsService)
            {
                //start program as service
                if (clsHelper.IsLinux)
                {

                    // setup the signal handler for exit signals
                    if (!_host.StartServer())
                        return;

                    // StartServer has already succeeded here. The loop blocks until SIGINT or
                    // SIGTERM, waiting again on any index outside the array or on a signal that is
                    // not set.
                    var terminationSignals = new[]
                    {
                        new Mono.Unix.UnixSignal(Mono.Unix.Native.Signum.SIGINT), // interrupt
                        new Mono.Unix.UnixSignal(Mono.Unix.Native.Signum.SIGTERM), // termination
                    };
                    var terminationReceived = false;
                    while (!terminationReceived)
                    {
                        var signalIndex = Mono.Unix.UnixSignal.WaitAny(terminationSignals);
                        if (signalIndex >= 0 && signalIndex < terminationSignals.Length)
                        {
                            if (terminationSignals[signalIndex].IsSet)
                                terminationReceived = true;
                        }
                    }
                    _host.StopServer();

                }
                else
                {
                    _dvDocumentServices = new dvDocumentServicesService(_host);
                    System.ServiceProcess.ServiceBase[] ServicesToRun;
                    ServicesToRun = new System.ServiceProcess.ServiceBase[] { _dvDocumentServices };
                    // Blocks until the service stops; start and stop go through OnStart and
                    // OnStop.
                    System.ServiceProcess.ServiceBase.Run(ServicesToRun);
                }
            }
            else //run interactively
            {
                // If startup fails, Main returns without calling StopServer.
                if (!_host.StartServer())
                    return;

                Console.Write("cyravik DocumentServices Server started. Press RETURN to exit");
                Console.ReadLine();
                _host.StopServer();
            }
        }

        #endregion
    }
}
