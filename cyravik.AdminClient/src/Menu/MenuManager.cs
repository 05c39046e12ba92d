using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using cyravik.AdminClient.Common;
using cyravik.AdminClient.Connector;
using log4net;

namespace cyravik.AdminClient.Menu
{
    /// <summary>
    /// Keeps the window's main-menu tabs and the web UI's main menu in step. A tab the user picks
    /// is sent to the web UI; a tab change the web UI reports (SetTabIndexPassive) only moves the
    /// tab, without sending it back. The web UI calls in on the browser's thread, so the work is
    /// handed to the window's dispatcher.
    /// </summary>
    public class MenuManager
    {
        private static ILog _log = LogManager.GetLogger("cyravik.AdminClient");

        private readonly DesktopConnector _desktopConnector;
        private bool _passive = false;

        public MenuManager(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
            MainMenu.SelectionChanged += MainMenu_SelectionChanged;
        }

        private TabControl MainMenu
        {
            get { return _desktopConnector.CurrentMainWindow._mainMenu; }
        }

        public int SelectedTabIndex
        {
            get { return MainMenu.Dispatcher.Invoke(() => MainMenu.SelectedIndex); }
            set { MainMenu.Dispatcher.Invoke(() => MainMenu.SelectedIndex = value); }
        }

        /// <summary>The installation wizard of the web UI runs without the main menu.</summary>
        public void Init(ViewMode viewMode)
        {
            if (viewMode == ViewMode.INSTALL)
                HideAllTabs();
            else
                ShowAllTabs();
        }

        public void SetTabIndexPassive(int tabIndex)
        {
            MainMenu.Dispatcher.Invoke(() =>
            {
                _passive = true;
                try
                {
                    MainMenu.SelectedIndex = tabIndex;
                }
                finally
                {
                    _passive = false;
                }
            });
        }

        public void SetServiceStatus(ServiceStates state)
        {
            TextBlock status = _desktopConnector.CurrentMainWindow._serviceStatus;
            status.Dispatcher.Invoke(() =>
            {
                status.Text = state.ToString();
                switch (state)
                {
                    case ServiceStates.CONNECTED:
                        status.Foreground = Brushes.Green;
                        break;
                    case ServiceStates.WAITING:
                        status.Foreground = Brushes.Orange;
                        break;
                    default:
                        status.Foreground = Brushes.Red;
                        break;
                }
            });
        }

        public void HideAllTabs()
        {
            MainMenu.Dispatcher.Invoke(() => MainMenu.Visibility = Visibility.Collapsed);
        }

        public void ShowAllTabs()
        {
            MainMenu.Dispatcher.Invoke(() => MainMenu.Visibility = Visibility.Visible);
        }

        private void MainMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int tabIndex = MainMenu.SelectedIndex;
            if (e.OriginalSource != MainMenu || _passive || tabIndex < 0)
                return;
            _log.Debug($"Main menu tab {tabIndex} selected.");
            _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravikAdmin.logic.DesktopConnector.selectMainMenuTab({tabIndex});");
        }
    }
}
