using System.Windows;
using log4net;

namespace cyravik.Client
{
    /// <summary>
    /// Entry of cyravik.Client.exe: configures log4net from cyravik.Client.exe.log4net beside the
    /// exe and opens the MainWindow.
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client");

        public App()
        {
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location + ".log4net"));
            _log.InfoFormat("Client started, server {0}", DvSettings.GetCompleteServerUrl());
        }
    }
}
