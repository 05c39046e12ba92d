/*
 * Couples the embedded Chromium page with the WPF main window. Public methods drive the menu, the
 * loading mask and external launches of tools, folders, mail and links, while page functions are
 * called through ExecuteJavaScriptAsync. Loading state lives in _loadMaskRunning and _connected,
 * and each Dispatcher* method marshals a mask change onto the main window's dispatcher from a
 * fresh thread. Assigning ColorTheme recolors the window; Dispose logs the page out when logged
 * in, then clears the temp folder.
 */
using cyravik.AdminClient.Common;
using cyravik.AdminClient.Helper;
using cyravik.AdminClient.Menu;
using ServiceStack;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Application = System.Windows.Application;
using CefSharp.WinForms;
using log4net;

namespace cyravik.AdminClient.Connector
{
    public class DesktopConnector : IDisposable
    {
        /// <summary>
        /// Each constructor call overwrites this, so Instance returns the most recently created
        /// connector, or null before the first.
        /// </summary>
        public static DesktopConnector _instance = null;

        #region private fields

        private WebBrowserOverlay _webBrowserOverlay;
        private WindowsFormsHost _winFormsBrowserContainer;
        private TaskScheduler _taskScheduler;
        private ChromiumWebBrowser _browser;
        private MainWindow _mainWindow;
        private System.Windows.Threading.DispatcherSynchronizationContext _context;
        private MenuManager _menuManager;
        private ColorTheme _colorTheme;
        private static ILog _log = LogManager.GetLogger("cyravik.AdminClient");
        /// <summary>
        /// Starts true, treating the loading screen as already running: the first StartLoading is a
        /// no-op and the first StopLoading really stops it.
        /// </summary>
        private bool _loadMaskRunning = true;
        /// <summary>
        /// Set true by FinishedLoading and reset to false whenever StartLoading restarts the mask.
        /// </summary>
        private bool _connected = false;
        /// <summary>
        /// Dispose sends a logout to the page only when this is true.
        /// </summary>
        private bool _isLoggedIn = false;

        #endregion private fields

        #region constructor / destructor

        public DesktopConnector( WebBrowserOverlay webBrowserOverlay, WindowsFormsHost winFormsBrowserContainer,
            ChromiumWebBrowser browser, MainWindow mainWindow )
        {
            _webBrowserOverlay = webBrowserOverlay;
            _winFormsBrowserContainer = winFormsBrowserContainer;
            // The constructor must run on a thread with a synchronization context, such as the WPF
            // UI thread, or FromCurrentSynchronizationContext throws InvalidOperationException.
            _taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _mainWindow = mainWindow;
            _browser = browser;

            _loadMaskRunning = true;
            _connected = false;

            // Instance still returns the previous connector, or null, while the MenuManager
            // constructor runs.
            _menuManager = new MenuManager( this );
            _instance = this;
        }

        #endregion constructor / destructor

        #region public properties

        public static DesktopConnector Instance
        {
            get { return _instance; }
        }

        internal MainWindow CurrentMainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }

        public MenuManager MenuManager
        {
            get { return _menuManager; }
        }

        internal WindowsFormsHost WinFormsBrowserContainer
        {
            get { return _winFormsBrowserContainer; }
        }

        internal ChromiumWebBrowser Browser
        {
            get { return _browser; }
        }

        internal ColorTheme ColorTheme
        {
            get { return _colorTheme; }
            // Each assignment immediately recomputes and applies the window colors, so the value
            // must be non-null.
            set
            {
                _colorTheme = value;
                SetColorTheme();
            }
        }

        internal bool Connected
        {
            get { return _connected; }
            set
            {
                _connected = value;
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                return _isLoggedIn;
            }
            set
            {
                _isLoggedIn = value;
            }
        }

        #endregion public properties

        #region public methods

        public void UpdateClientDownload( string type, int percentage )
        {
            // The type goes into a double-quoted literal and percentage is a bare number, e.g.
            // "setup", 40 gives DvDesktopConnector.updateClientDownload("setup",40); type must not
            // contain a double quote.
            Browser.GetMainFrame().ExecuteJavaScriptAsync( $"DvDesktopConnector.updateClientDownload(\"{type}\",{percentage});" );
        }

        public void InitializeMenu( string viewMode )
        {
            // Parsing ignores case: "install" selects INSTALL, null or an unknown name falls back
            // to ADVANCED, and numeric strings parse too, so "1" means INSTALL.
            if ( !Enum.TryParse<ViewMode>( viewMode, true, out ViewMode inputViewMode ) )
            {
                inputViewMode = ViewMode.ADVANCED;
            }

            // The menu is initialized before tab 0 is selected.
            _menuManager.Init( inputViewMode );
            _menuManager.SelectedTabIndex = 0;
        }

        public void NotifyMainMenuTabChange( int tabIndex )
        {
            // Uses SetTabIndexPassive rather than the SelectedTabIndex setter that InitializeMenu
            // assigns.
            _menuManager.SetTabIndexPassive( tabIndex );
        }

        public void SetServiceStatus( string state )
        {
            try
            {
                // Enum.Parse here is case-sensitive: "OFFLINE" works, but "offline" throws
                // ArgumentException, which is logged and leaves the menu's status unchanged.
                MenuManager.SetServiceStatus( (ServiceStates)Enum.Parse( typeof( ServiceStates ), state ) );
            }
            catch ( Exception )
            {
                _log.Error( "Could not parse service status." );
            }
        }

        public void HideAllTabs()
        {
            _menuManager.HideAllTabs();
        }

        public void ShowAllTabs()
        {
            _menuManager.ShowAllTabs();
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Acts only when the mask is stopped; restarting it also marks the connector disconnected
        /// until FinishedLoading runs again.
        /// </summary>
        private void StartLoading()
        {
            if ( !_loadMaskRunning )
            {
                _mainWindow._loadingScreen.Start();
                _loadMaskRunning = true;
                _connected = false;
            }
        }

        private void StopLoading()
        {
            if ( _loadMaskRunning )
            {
                _mainWindow._loadingScreen.Stop();
                _loadMaskRunning = false;
            }
        }

        private void HideLoading()
        {
            // NaN restores automatic sizing of the browser placement target, undoing the 1x1 size
            // set by ShowLoading.
            _mainWindow._loadingScreen.Visibility = Visibility.Hidden;
            _mainWindow._webBrowserPlacementTarget.Height = double.NaN;
            _mainWindow._webBrowserPlacementTarget.Width = double.NaN;
        }

        private void ShowLoading()
        {
            _mainWindow._loadingScreen.Visibility = Visibility.Visible;
            _mainWindow._webBrowserPlacementTarget.Height = 1;
            _mainWindow._webBrowserPlacementTarget.Width = 1;
        }

        private void StopAndHideLoading()
        {
            StopLoading();
            HideLoading();
        }

        private void StartAndShowLoading()
        {
            StartLoading();
            ShowLoading();
        }

        /// <summary>
        /// Each Dispatcher* method returns at once: a new thread performs a blocking
        /// Dispatcher.Invoke so the work runs on the main window's thread. Separate threads mean
        /// two quick calls, e.g. start then stop, may reach the dispatcher in either order.
        /// </summary>
        public void DispatcherStartLoading()
        {
            ThreadStart start = new ThreadStart( () =>
            {
                _mainWindow.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( this.StartLoading ) );
            } );
            new Thread( start ).Start();
        }

        public void DispatcherStopLoading()
        {
            ThreadStart start = new ThreadStart( () =>
            {
                _mainWindow.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( this.StopLoading ) );
            } );
            new Thread( start ).Start();
        }

        public void DispatcherShowLoading()
        {
            ThreadStart start = new ThreadStart( () =>
            {
                _mainWindow.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( this.ShowLoading ) );
            } );
            new Thread( start ).Start();
        }

        public void DispatcherHideLoading()
        {
            ThreadStart start = new ThreadStart( () =>
            {
                _mainWindow.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( this.HideLoading ) );
            } );
            new Thread( start ).Start();
        }

        public void DispatcherStartAndShowLoading()
        {
            ThreadStart start = new ThreadStart( () =>
            {
                // Invoke blocks the worker thread, so WaitForConnection finishes before the mask
                // is started and shown.
                _mainWindow.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( _mainWindow.WaitForConnection ) );
                _mainWindow.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( this.StartAndShowLoading ) );
            } );
            new Thread( start ).Start();
        }

        public void DispatcherStopAndHideLoading()
        {
            ThreadStart start = new ThreadStart( () =>
            {
                _mainWindow.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( this.StopAndHideLoading ) );
            } );
            new Thread( start ).Start();
        }

        public void SetLoggedIn( bool loggedIn )
        {
            this.IsLoggedIn = loggedIn;
        }

        public void FinishedLoading()
        {
            // Marks the connection established before queuing the stop and hide, so _connected is
            // true while the mask may still be visible.
            _connected = true;
            DispatcherStopAndHideLoading();
        }

        internal void ShowMessage( string messageId )
        {
            // messageId is placed in a single-quoted script literal, so it must not contain a
            // single quote.
            _browser.GetMainFrame().ExecuteJavaScriptAsync( $"cyravik.logic.DesktopConnector.showMessage('{messageId}');");
        }

        /// <summary>
        /// Converts System.Drawing colors to WPF colors channel by channel: Color1, two variants
        /// from ColorHelper.LightenColor with factors 0.4 and 0.2, and Color2, passed to the main
        /// window in that order.
        /// </summary>
        private void SetColorTheme()
        {
            System.Drawing.Color RawColor1 = ColorTheme.Color1;
            System.Windows.Media.Color WinColor1 = System.Windows.Media.Color.FromArgb( RawColor1.A, RawColor1.R, RawColor1.G, RawColor1.B );

            RawColor1 = ColorHelper.LightenColor( ColorTheme.Color1, 0.4f );
            Color WinColor1Light1 = System.Windows.Media.Color.FromArgb( RawColor1.A, RawColor1.R, RawColor1.G, RawColor1.B );

            RawColor1 = ColorHelper.LightenColor( ColorTheme.Color1, 0.2f );
            Color WinColor1Light2 = System.Windows.Media.Color.FromArgb( RawColor1.A, RawColor1.R, RawColor1.G, RawColor1.B );

            System.Drawing.Color RawColor2 = ColorTheme.Color2;
            System.Windows.Media.Color WinColor2 = System.Windows.Media.Color.FromArgb( RawColor2.A, RawColor2.R, RawColor2.G, RawColor2.B );
            CurrentMainWindow.SetColorTheme( WinColor1, WinColor1Light1, WinColor1Light2, WinColor2);
        }

        internal void RunScript(string script)
        {

        }

        #region OpenActions
        /// <summary>
        /// Keys are found by case-insensitive prefix, taking the text after the first '='. A
        /// missing user id, server, port or database makes First throw, the catch swallows it and
        /// commandline is not started; e.g. "Server=db;Port=5432;User Id=adm;Database=main" lets an
        /// existing commandline file start.
        /// </summary>
        public void OpenDBTools( string commandline, string connection )
        {
            try
            {
                string[] conParams = connection.Split(';');
                if(File.Exists(commandline))
                {
                    string user = conParams.First(csa => csa.StartsWithIgnoreCase("user id")).Split('=')[1];
                    string server = conParams.First(csa => csa.StartsWithIgnoreCase("server")).Split('=')[1];
                    string port = conParams.First(csa => csa.StartsWithIgnoreCase("port")).Split('=')[1];
                    string database = conParams.First(csa => csa.StartsWithIgnoreCase("database")).Split('=')[1];
                    Process.Start(commandline);
                }
            }
            catch (Exception ex)
            {
                // Ignore
            }
        }

        public void OpenFolder( string folder )
        {
            try
            {
                // Opens only existing directories in Explorer; any failure is swallowed.
                if ( Directory.Exists( folder ) )
                {
                    Process.Start( "explorer.exe", folder );
                }
            }
            catch ( Exception ex )
            {
                // Ignore
            }
        }

        public void OpenMail( string mailstring )
        {
            try
            {
                // Only strings starting with "mailto:" in that exact case are launched, so
                // "MAILTO:x" is ignored; a null argument throws inside the try and is swallowed.
                if ( mailstring.StartsWith( "mailto:" ) )
                {
                    Process.Start( mailstring );
                }
            }
            catch ( Exception ex )
            {
                // Ignore
            }
        }

        public void OpenLink( string link )
        {
            try
            {
                // Only links starting with "https:" are launched; "http:" links are ignored.
                if ( link.StartsWith( "https:" ) )
                {
                    Process.Start( link );
                }
            }
            catch ( Exception ex )
            {
                // Ignore
            }
        }

        #endregion OpenActions

        #endregion private methods

        #region IDisposable Support
        /// <summary>
        /// ExecuteJavaScriptAsync does not wait for the script, so the 200 ms sleep gives the
        /// logout time to run; errors are only logged, and the temp folder is cleared whatever the
        /// login state.
        /// </summary>
        public void Dispose()
        {
            if ( _isLoggedIn )
            {
                try
                {
                    _browser.GetMainFrame().ExecuteJavaScriptAsync( $"cyravikAdmin.logic.DesktopConnector.logout();" );
                    Thread.Sleep( 200 );
                }
                catch ( Exception ex )
                {
                    _log.Error( "Error shutting down client.", ex );
                }
            }
            clsHelper.ClearTempFolder();
        }

        #endregion IDisposable Support
    }
}
