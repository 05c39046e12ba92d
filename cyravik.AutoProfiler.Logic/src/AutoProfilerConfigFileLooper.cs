/*
 * Runs a blocking polling loop over auto profiler configurations read from *.cfg files in a config
 * folder. Each pass rereads and checks licenses and runs the brand startup check once per day,
 * reloads the files when the watcher has flagged a change, applies value replacement to every
 * profiler, hands each configuration to a new AutoProfilerConfigFileWorker, then sleeps for the
 * configured interval. The watcher callback and the loop share only _reloadConfiguration, and
 * loaded configuration objects persist between reloads so their cycle counts keep growing. A
 * failed license or startup check raises a license update with TerminateProcess, which the
 * subscribed handler answers by exiting the process.
 */
using cyravik.AutoProfiler.Logic.Branding;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.AutoProfiler.Logic.Helper;
using cyravik.AutoProfiler.Logic.Licensing;
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace cyravik.AutoProfiler.Logic
{
    public class AutoProfilerConfigFileLooper
    {
        protected ILog _log = log4net.LogManager.GetLogger("cyravik.AutoProfiler");
        /// <summary>
        /// Replaced only on reload. Between reloads the loop reuses the same objects, so
        /// Runtime_CycleCount keeps counting across passes.
        /// </summary>
        private List<AutoProfilerConfiguration> LoadedConfigurationFiles;

        private ConfigurationHelper _cfgHelper = null; //configuration helper


        FileSystemWatcher _fswConfig = null;
        string _configDirectory = null;
        /// <summary>
        /// Starts true so the first pass of the loop always loads the configuration.
        /// </summary>
        bool _reloadConfiguration = true;

        /// <summary>
        /// Day count of the last license check, in the same units as today in the loop. Zero means
        /// no check yet, so the first eligible pass runs one.
        /// </summary>
        int _lastLicenseCheck = 0;

        /// <summary>
        /// Throws ApplicationException when the config folder beside the executing assembly is
        /// missing, so no looper exists without it.
        /// </summary>
        public AutoProfilerConfigFileLooper()
        {
            _cfgHelper = new ConfigurationHelper();

            //config directory
            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);

            _configDirectory = Path.Combine(fi.DirectoryName, "config");
            if (!Directory.Exists(_configDirectory))
            {
                string errMsg = string.Format("Could not find configuration directory {0}", _configDirectory);
                throw new ApplicationException(errMsg);
            }
            
            //file system watcher for config changes
            _fswConfig = new FileSystemWatcher(_configDirectory);
            _fswConfig.Changed += new FileSystemEventHandler(ConfigFolderChanged);
            _fswConfig.Deleted += new FileSystemEventHandler(ConfigFolderChanged);
            _fswConfig.Created += new FileSystemEventHandler(ConfigFolderChanged);
            _fswConfig.Renamed += new RenamedEventHandler(ConfigFolderChanged);
            _fswConfig.IncludeSubdirectories = false;
            _fswConfig.Filter = "*.cfg";
            _fswConfig.EnableRaisingEvents = true;
        }


        /// <summary>
        /// Only sets a flag. The reload happens on the loop thread at the start of the next pass,
        /// so several events between passes cause a single reload.
        /// </summary>
        private void ConfigFolderChanged(object sender, FileSystemEventArgs e)
        {
            _reloadConfiguration = true;

        }

        /// <summary>
        /// Read after the workers of a pass have run and again after the sleep. Setting it
        /// interrupts neither a worker run nor the sleep.
        /// </summary>
        public bool StopFlag
        {
            get;
            set;
        }


        /// <summary>
        /// When set, it is used as the GetFiles search pattern in place of *.cfg, and every loaded
        /// configuration is marked as being in configurator test mode.
        /// </summary>
        public string SingleConfigFileForSimulation
        {
            get;
            set;
        }





        /// <summary>
        /// Blocks the calling thread until StopFlag is set, a license or startup check fails, or an
        /// exception leaves the loop.
        /// </summary>
        public void StartAutoProfilers()
        {

            // Retries every 5 seconds with no limit until WMI returns a processor id, writing a
            // warning to the event log on each failure.
            if (!PlatformHelper.IsLinux)
            {
                string retvalwmi;
                while (!WmiHelper.GetProcessorId(out retvalwmi))
                {
                    EventLog.WriteEntry("cyravik.AutoProfiler", "Could not read from WMI. Retry in 5 seconds. Details:" + retvalwmi, EventLogEntryType.Warning);
                    Thread.Sleep(5000);
                }

                _log.Info("WMI Connection sucessful");
            }

            DateTime lastLicenseUpdate = DateTime.MinValue;

            // None prints the message. TerminateProcess prints it and then exits the process.
            LicenseInfo.OnLicenseInfoUpdate += LicenseInfo_OnLicenseInfoUpdate;

            try
            {

                do
                {
                    // Whole days since a fixed UTC base, so the value goes up by one at each UTC
                    // midnight.
                    int today = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalDays;

                    //---------------------------------------------------------
                    //ONCE A DAY UPDATE LICENSES
                    //---------------------------------------------------------
                    if (today > _lastLicenseCheck && DateTime.Now.Hour > 0)
                    {
                        // The day is recorded before the checks, so they run at most once per day.
                        // They wait while local time is still in hour 0.
                        _lastLicenseCheck = today;

                        // This call is outside the inner try, so an exception from it reaches the
                        // outer catch and ends the loop as a general error.
                        LicenseReader.ReadLicenses();


                        try
                        {
                            LicenseChecker.CheckLicenses();
                        }
                        catch(Exception ex)
                        {
                            string errm = string.Format("Invalid product license. Details: {0}", ex.Message);
                            clsHelper.WriteEventLogEntry(errm, EventLogEntryType.Warning);
                            _log.Error(errm);

                            // The handler exits the process. The break also leaves the loop.
                            LicenseInfo.UpdateLicenseInfo(this, errm, null, LicenseInfo.LicenseAction.TerminateProcess);
                            break;
                        }

                        _log.Info("Starting OEM Startupcheck...");
                        string errormessage = null;
                        if (AutoProfilerBrandManager.AppProfile.StartupCheck(out errormessage))
                        {
                            _log.Info("OEM Startupcheck successful...");
                        }
                        else
                        {
                            _log.Error("OEM Startupcheck failed: " + errormessage);
                            LicenseInfo.UpdateLicenseInfo(this, errormessage, null, LicenseInfo.LicenseAction.TerminateProcess);
                            break;
                        }
                    }



                    // Cleared before loading, so a watcher event that arrives during the load
                    // triggers another reload on the next pass.
                    if (_reloadConfiguration)
                    {
                        _reloadConfiguration = false;
                        LoadedConfigurationFiles = LoadConfigurationFiles();
                    }

                    //load configuration from file, also in simulation mode, using one configuration file of the config folder
                    foreach (AutoProfilerConfiguration cfg in LoadedConfigurationFiles)
                    {
                        // Runs on every pass, not only after a reload, using each configuration's
                        // own ConfigurationValues.
                        StringValueReplacer replacer = new StringValueReplacer(cfg.ConfigurationValues);
                        if (cfg.AutoProfilers != null)
                        {
                            foreach (var item in cfg.AutoProfilers)
	                        {
                                 replacer.ReplaceStringValuesInAutoprofilerConfiguration(item);
	                        }
                        }
                    }


                    foreach (AutoProfilerConfiguration cfg in LoadedConfigurationFiles)
                    {
                        // Incremented before the worker runs. The worker compares it with the last
                        // successful validation, so a lasting validation failure is logged once.
                        cfg.Runtime_CycleCount++;

                        AutoProfilerConfigFileWorker apWorker = new AutoProfilerConfigFileWorker(cfg);
                        apWorker.RunAutoProfilers();
                    }

                    if (StopFlag)
                        break;

                    // Seconds between passes. Zero falls back to 20, giving Thread.Sleep(20000).
                    int autoProfilerInterval = StaticConfiguration.CurrentBaseSettings.AutoProfilerInterval;

                    if (autoProfilerInterval == 0)
                        autoProfilerInterval = 20;
                    Thread.Sleep(autoProfilerInterval * 1000);

                } while (!StopFlag);

            }
            catch (AutoProfilerConfigurationException confExc)
            {
                // A configuration error ends the loop. Only its message is logged, whereas the
                // general catch below logs ex.ToString().
                string message = string.Format("Auto profiler configuration error. Details:{0}", confExc.Message);

                clsHelper.WriteEventLogEntry(message, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                string message = string.Format("General error while running auto profilers. Execution loop was stopped. Details: {0}", ex.ToString());
                clsHelper.WriteEventLogEntry(message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Skips deactivated files without a message. An activated file that reads as null or has
        /// no profilers throws inside the try and, like a read error, is only logged as a warning,
        /// so one bad file does not stop the others. The result can be empty.
        /// </summary>
        private List<AutoProfilerConfiguration> LoadConfigurationFiles()
        {
            string message = "Loading auto profiler configuration";
            clsHelper.WriteEventLogEntry(message, EventLogEntryType.Information);
            

            List<AutoProfilerConfiguration> returnvalue = new List<AutoProfilerConfiguration>();

            DirectoryInfo dirInfo = new DirectoryInfo(_configDirectory);

            string pattern = "*.cfg";

            if (!string.IsNullOrEmpty(SingleConfigFileForSimulation))
                pattern = SingleConfigFileForSimulation;
            
            FileInfo[] fis = dirInfo.GetFiles(pattern);

            foreach (FileInfo fi in fis)
            {
                try
                {
                    AutoProfilerConfiguration newAPConfig = _cfgHelper.ReadAutoProfilerConfigurationFromFile(fi.FullName);

                    if(newAPConfig != null
                        && newAPConfig.AutoProfilers != null
                        && newAPConfig.AutoProfilers.Count > 0
                        && newAPConfig.Activated)
                    {

                        // Fresh objects from the file, so their cycle count restarts at zero after
                        // every reload.
                        newAPConfig.Runtime_CycleCount = 0;
                        newAPConfig.Runtime_LoadedFromFile = fi.FullName;

                        //---------------------------------
                        // TEST MODE (Called by Configurator)
                        //---------------------------------
                        if(!string.IsNullOrEmpty(SingleConfigFileForSimulation))
                        {
                            newAPConfig.Runtime_IsInConfiguratorTestMode = true;
                        }

                        returnvalue.Add(newAPConfig);

                        string msg1 = string.Format("Loaded auto profiler configuration file {0} with {1} registered auto profiler(s)", fi.FullName, newAPConfig.AutoProfilers.Count);
                        clsHelper.WriteEventLogEntry(msg1, EventLogEntryType.Information);
                        
                    }
                    else if (newAPConfig != null &&
                        !newAPConfig.Activated)//this config file is deactivated
                    {
                        continue;
                    }
                    else
                    {
                        // Thrown only to reach the catch below, which logs a warning and moves on
                        // to the next file.
                        throw new ApplicationException("Configuration file is empty or invalid!");
                    }
                }
                catch (Exception ex)
                {
                    string message1 = string.Format("Error loading auto profiler configuration file {0}. Details: {1}", fi.FullName, ex.Message);
                    clsHelper.WriteEventLogEntry(message1, EventLogEntryType.Warning);
                    
                }
            }
            return returnvalue;
        
        }

        /// <summary>
        /// Any action other than None or TerminateProcess is ignored.
        /// </summary>
        private void LicenseInfo_OnLicenseInfoUpdate(object sender, LicenseInfo.LicenseInfoUpdateEventArgs e)
        {
            if(e.ActionToRun == LicenseInfo.LicenseAction.None)
            {
                Console.WriteLine(e.Message);
            }
            else if(e.ActionToRun == LicenseInfo.LicenseAction.TerminateProcess)
            {
                Console.WriteLine(e.Message);
                Environment.Exit(0);
            }
        }
    }
}
