using System.Windows;

namespace cyravik.AdminClient
{
    /// <summary>
    /// Entry of cyravik.AdminClient.exe: configures log4net from the exe's config file and opens the MainWindow.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            log4net.Config.XmlConfigurator.Configure();
        }
    }
}
