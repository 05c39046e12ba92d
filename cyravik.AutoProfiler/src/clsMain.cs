/*
 * Entry point that loads base settings, registers plugin directories and then runs the profiling
 * loop either as a Windows service or directly in the console. Settings come from a file beside
 * the executable plus the command-line arguments; if they are null, lack a server URL or have an
 * interval of zero or less, the process logs an event and exits before anything else starts.
 * Plugin paths are added to the assembly probing path before the service or looper is created.
 */
using System;using cyravik.AutoProfiler.Logic;using System.Diagnostics;using System.IO;using System.Net.Security;using System.Net;using System.Reflection;using System.ServiceProcess;using System.Security.Cryptography.X509Certificates;
using cyravik.AutoProfiler.Logic.Dispatcher;

namespace cyravik.AutoProfiler
{
    internal static class clsMain
    {
        private static AutoProfilerService _apService;

        static void Main(string[] args)
        {
            // Appends a suffix to the full assembly path, e.g. a binary at C:\App\Profiler.exe
            // gives C:\App\Profiler.exe.dvsettings.
            FileInfo apSettingsFile = new FileInfo(Assembly.GetExecutingAssembly().Location + ".dvsettings");

            StaticConfiguration.CurrentBaseSettings = Logic.Settings.BaseSettingsLoader.LoadBaseSettings(apSettingsFile.FullName, args);

            if (StaticConfiguration.CurrentBaseSettings == null || string.IsNullOrEmpty(StaticConfiguration.CurrentBaseSettings.ServerUrl) || StaticConfiguration.CurrentBaseSettings.AutoProfilerInterval <= 0)
            {
                string errMessage = "Error while loading AutoProfiler configuration. Please check base settings!";

                clsHelper.WriteEventLogEntry(errMessage, EventLogEntryType.Error);

                return;
            }


            ReadAppPlugins();
            // Added to the process-wide handler, it accepts a server certificate only when
            // validation reported no policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

            if (StaticConfiguration.RunsAsService)
            {
                _apService = new AutoProfilerService();
                ServiceBase.Run(new ServiceBase[] { _apService });
            }
            else
            {
                PrintInfo();



                AutoProfilerConfigFileLooper _apLooper = new AutoProfilerConfigFileLooper();

                // Unlike the service path, which clears StopFlag before starting, the console run
                // sets it first.
                _apLooper.StopFlag = true;
                _apLooper.StartAutoProfilers();
            }
        }

        private static void PrintInfo()
        {
            Console.WriteLine("cyravik.AutoProfiler © 2013-2022 cyravik GmbH & Co. KG");
            Console.WriteLine();
        }
        

        /// <summary>
        /// Each directory is added only if it exists; failures in the lib step are swallowed, while
        /// dispatcher plugin errors are written to the event log.
        /// </summary>
        private static void ReadAppPlugins()
        {
            try
            {
                string apPluginPath = "lib";
                string fullApPluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, apPluginPath);

                DirectoryInfo apPluginDir = new DirectoryInfo(fullApPluginPath);

                if (apPluginDir.Exists == true)
                {
                    AppDomain.CurrentDomain.AppendPrivatePath(apPluginPath);
                }


            }
            catch
            {

            }

            try
            {
                string dispatcherPluginPath = Dispatchers.DispatcherPluginDirectory;
                string fullDispatcherPluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dispatcherPluginPath);

                DirectoryInfo dispatcherPluginDir = new DirectoryInfo(fullDispatcherPluginPath);


                if (dispatcherPluginDir.Exists == true)
                {
                    AppDomain.CurrentDomain.AppendPrivatePath(dispatcherPluginPath);
                    Dispatchers.LoadDispatcherPlugins();
                }

            }
            catch (System.Exception ex)
            {
                EventLog.WriteEntry("cyravik.AutoProfiler", "Error reading plugins: " + ex.Message, EventLogEntryType.Error);
                
            }
        }
    }
}
