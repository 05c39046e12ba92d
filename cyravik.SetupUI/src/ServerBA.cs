using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(cyravik.SetupUI.ServerBA))]

namespace cyravik.SetupUI
{
    /// <summary>
    /// The server setup's bootstrapper application: shows the install options dialog.
    /// </summary>
    public class ServerBA : BootstrapperApplication
    {
        internal RootViewModel ViewModel { get; set; }
        internal InstallConfigurationView View { get; set; }

        /// <summary>The entry point method for the UX.</summary>
        protected override void Run()
        {
            Engine.Log(LogLevel.Standard, "Launching custom cyravik.SetupUI UX");

            ViewModel = new RootViewModel() { InstallDirectory = Engine.StringVariables["BundleInstallFolder"] };

            // Quiet and silent runs create no window.
            if (Command.Display == Display.Full || Command.Display == Display.Passive)
            {
                var options = new InstallConfigurationViewModel(ViewModel);
                View = new InstallConfigurationView() { DataContext = options };
                options.RequestClose += (sender, e) => View.Close();
                View.Closed += (sender, e) => Dispatcher.CurrentDispatcher.InvokeShutdown();
                View.Show();
                // Blocks until the window is closed.
                Dispatcher.Run();
            }

            Engine.Quit(0);
        }
    }
}
