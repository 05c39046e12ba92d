/*
 * Sets up process-wide logging and networking before the WPF application starts. log4net reads its
 * configuration from a file named after the executing assembly plus ".log4net" and reloads it when
 * the file changes. The start is logged with the assembly version, and outgoing
 * ServicePointManager connections are restricted to TLS 1.2.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace cyravik.Client.ScanModule
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger("ScanClient");

        protected override void OnStartup(StartupEventArgs e)
        {
            // Log4Net Config
            var fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location + ".log4net");
            log4net.Config.XmlConfigurator.ConfigureAndWatch(fileInfo);

            _log.InfoFormat("cyravik.Client.ScanModule [{0}] started", Assembly.GetExecutingAssembly().GetName().Version);

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            base.OnStartup(e);
        }
    }
}
