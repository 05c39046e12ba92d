using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using cyravik.Client.Connector;
using cyravik.Client.CustomControls;
using log4net;

namespace cyravik.Client.Menu
{
    /// <summary>
    /// The native menu of the main window (its DataContext): keeps the window's tabs in step with
    /// the web client's main menu and sends the menu commands (change password, log out, help,
    /// language) to the web client. A tab the user picks is sent on; a tab change the web client
    /// reports (SetTabIndexPassive) only moves the tab. The web client calls in on the browser's
    /// thread, so the window is changed through its dispatcher.
    /// </summary>
    public class MenuManager
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client");
        private readonly DesktopConnector _desktopConnector;
        private bool _passive = false;

        public MenuManager(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
            Window.Dispatcher.Invoke(() =>
            {
                Window.DataContext = this;
                Window.MenuVisibility = Visibility.Collapsed;
                DependencyPropertyDescriptor.FromProperty(TabControlWindow.SelectedTabIndexProperty, typeof(TabControlWindow)).AddValueChanged(Window, Window_SelectedTabIndexChanged);
            });
        }

        private void Window_SelectedTabIndexChanged(object sender, EventArgs e)
        {
            if (!_passive)
            {
                int tabIndex = Window.SelectedTabIndex;
                _log.Debug($"Main menu tab {tabIndex} selected.");
                RunScript($"cyravik.logic.DesktopConnector.selectMainMenuTab({tabIndex});");
            }
        }

        private MainWindow Window
        {
            get { return _desktopConnector.CurrentMainWindow; }
        }

        /// <summary>The selected tab; a change tells the web client, unless the web client reported it.</summary>
        public int SelectedTabIndex
        {
            get { return Window.Dispatcher.Invoke(() => Window.SelectedTabIndex); }
            set { Window.Dispatcher.Invoke(() => Window.SelectedTabIndex = value); }
        }

        /// <summary>Shows the menu once the web client is logged in and has built its own.</summary>
        public void Init()
        {
            Window.Dispatcher.Invoke(() =>
            {
                Window.MenuVisibility = Visibility.Visible;
                Window.LogoutVisibility = Visibility.Visible;
                Window.ChangePasswordVisibility = Visibility.Visible;
                Window.UserText = _desktopConnector.GetUserSession()?.Userloginname ?? Window.UserText;
                Window.SystemText = _desktopConnector.CurrentRegisteredSystem?.Systemname ?? Window.SystemText;
            });
        }

        public void SetTabIndexPassive(int tabIndex)
        {
            _passive = true;
            try
            {
                SelectedTabIndex = tabIndex;
            }
            finally
            {
                _passive = false;
            }
        }

        public void HideMenu()
        {
            Window.Dispatcher.Invoke(() => Window.MenuVisibility = Visibility.Collapsed);
        }

        public void OnPasswordChange(object sender, ExecutedRoutedEventArgs e)
        {
            RunScript("cyravik.logic.DesktopConnector.changePassword();");
        }

        public void OnLogout(object sender, ExecutedRoutedEventArgs e)
        {
            RunScript("cyravik.logic.Core.logout();");
        }

        public void OnOpenHelp(object sender, ExecutedRoutedEventArgs e)
        {
            RunScript("cyravik.logic.DesktopConnector.openHelp();");
        }

        public void OnChangeLanguage(object sender, ExecutedRoutedEventArgs e)
        {
            RunScript($"cyravik.logic.DesktopConnector.changeLanguage({(e.Parameter == null ? "null" : "'" + e.Parameter + "'")});");
        }

        private void RunScript(string script)
        {
            _desktopConnector.Browser.GetMainFrame().ExecuteJavaScriptAsync(script);
        }
    }
}
