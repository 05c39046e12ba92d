/*
 * Hosts a Chromium browser over a placement element in another window, with the browser inside a
 * WinForms host element in this borderless overlay. The constructor builds the browser at the
 * configured server URL and creates one DesktopConnector that the keyboard, drag and request
 * handlers share and that page script can reach as "desktopConnector". Browser events update the
 * connector's state: each main-frame load start resets it, and a main-frame load end that fails
 * asks the main window to wait for a connection. Owner moves and target resizes call
 * OnSizeLocationChanged, which keeps the overlay over the target in screen pixels.
 */
using CefSharp;
using CefSharp.WinForms;
using cyravik.Client.Connector;
using cyravik.Client.Handlers;
using cyravik.Client.Windows;
using log4net;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;

namespace cyravik.Client
{
    /// <summary>
    /// Interaction logic for WebBrowserOverlay.xaml
    /// </summary>
    public partial class WebBrowserOverlay : Window
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client");

        /// <summary>
        /// Daten
        /// </summary>
        private FrameworkElement _placementTarget = null;
        private ChromiumWebBrowser browser = null;
        private DesktopConnector _desktopConnector = null;
        private MainWindow _mainWindow = null;
        /// <summary>
        /// Returns the connector created in the constructor, so it is set once construction
        /// finishes.
        /// </summary>
        public DesktopConnector DesktopConnector
        {
            get
            {
                return _desktopConnector;
            }
        }


        /// <summary>
        /// Anstoß
        /// </summary>
        /// <param name="placementTarget"></param>
        public WebBrowserOverlay(FrameworkElement placementTarget, MainWindow mainWindow)
        {
            _log.Debug("Initialize WebBrowseroverlay");
            this.InitializeComponent();
            _log.Debug("Initialize WebBrowseroverlay successful");
            _mainWindow = mainWindow;
            //Initialize & Configure CefSharp
            _log.Debug("Initialize CefSharp");
            // The browser starts loading the server URL as soon as it is created, and fills the
            // host element.
            browser = new ChromiumWebBrowser(DvSettings.GetCompleteServerUrl())
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                DownloadHandler = new Download.DesktopDownloadHandler(),
                DialogHandler = new dvDialogHandler()
            };

            // With legacy binding on, the repository raises ResolveObject with the name "Legacy",
            // which the handler below answers.
            browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;

            // The browser becomes the host's child before the connector is built, because the
            // connector receives both of them.
            winFormsBrowserContainer.Child = browser;

            _desktopConnector = new DesktopConnector(this, winFormsBrowserContainer, browser, mainWindow);
            browser.KeyboardHandler = new dvKeyboardHandler(_desktopConnector);
            browser.DragHandler = new dvDragHandler(_desktopConnector);
            browser.RequestHandler = new dvRequestHandler(_desktopConnector);

            browser.IsBrowserInitializedChanged += (sender, e) =>
            {
                _log.DebugFormat("Browser initialzed.");
            };
            browser.LoadingStateChanged += (sender, e) =>
            {
                _log.DebugFormat("Loadingstate changed to {0}", e.IsLoading);
            };
            browser.JavascriptObjectRepository.ResolveObject += (s, e) => 
            {
                if (e.ObjectName == "Legacy")
                {
                    // Registered as async, so the connector's methods return promises to page
                    // script.
                    e.ObjectRepository.Register("desktopConnector", _desktopConnector, isAsync: true);
                }
                    
            };
            browser.ConsoleMessage += (sender, e) =>
            {
                _log.DebugFormat("CEF: {0}\t | {1} / {2}", e.Line, e.Source, e.Message);
            };
            browser.LoadError += (sender, e) =>
            {
                // ErrorCode is argument 2, so it prints in brackets before the error text.
                _log.DebugFormat("Error loading page [{0}] Details:[{2}]{1}", e.FailedUrl, e.ErrorText, e.ErrorCode);
            };
            browser.FrameLoadStart += (sender, e) =>
            {
                // Only the main frame resets state, so subframe loads leave the session alone.
                // WebclientDetected goes back to false here and must turn true again before the
                // load ends, or the end handler waits.
                if (e.Frame.IsMain)
                {
                    _log.Debug("Loading frame");
                    _desktopConnector.DispatcherStartAndShowLoading();
                    _desktopConnector.IsLoggedIn = false;
                    _desktopConnector.PluginUIsLoaded = false;
                    _desktopConnector.Connected = false;
                    _desktopConnector.CurrentInboxManager.Reset();
                    _desktopConnector.WebclientDetected = false;
                    // Answering with null clears any run-query dialog still open from the previous
                    // page.
                    _desktopConnector.RunQueryManager.DvRunQueryDialogAnswered(null);
                    _desktopConnector.MenuManager.HideMenu();
                }
            };
            browser.HandleDestroyed += (sender, e) =>
            {
                // Queued on this window's dispatcher so the owner is closed on its UI thread,
                // whatever thread raised the event.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Owner.Close();
                }));
            };
            browser.FrameLoadEnd += (sender, e) =>
            {
                _log.Debug("Frame loaded");
                // 404 is checked first and returns, so each main-frame load makes at most one
                // WaitForConnection call. For example, a 200 load without a detected webclient
                // falls through to the second test and waits; subframes never wait.
                if (e.Frame.IsMain && e.HttpStatusCode == 404)
                {
                    //Retry while connecting to desktop
                    _desktopConnector.CurrentMainWindow.WaitForConnection(e.HttpStatusCode);
                    return;
                }
                if (e.Frame.IsMain && (e.HttpStatusCode == 503 || !_desktopConnector.WebclientDetected))
                {
                    //Retry while webclient not reachable
                    _desktopConnector.CurrentMainWindow.WaitForConnection(e.HttpStatusCode);
                    return;
                }
            };
            _log.Debug("Initialize UI (Overlay-Logik für Browsercontrol)");
            _placementTarget = placementTarget;
            // The owner is the window that contains the target; the assert checks it only in debug
            // builds.
            var owner = Window.GetWindow(_placementTarget);
            Debug.Assert(owner != null);

            owner.LocationChanged += (sender, e) => 
            {
                OnSizeLocationChanged();
            };
            _placementTarget.SizeChanged += (sender, e) => 
            { 
                OnSizeLocationChanged();
            };

            // Owner is set before Show so the overlay stays above that window. If the owner is
            // still hidden, showing is put off until it becomes visible.
            if (owner.IsVisible)
            {
                Owner = owner;
                Show();
            }
            else
            {
                // This handler stays attached, so it runs again each time the owner becomes
                // visible.
                owner.IsVisibleChanged += (sender, e) =>
                {
                    if (owner.IsVisible)
                    {
                        Owner = owner;
                        Show();
                    }
                };
            }
            _log.Debug("Initialize UI (Overlay-Logik für Browsercontrol) successful");
            _log.Debug("Initialize CefSharp successful");
        }

        /// <summary>
        /// Gets the target's top-left in the owner's device-independent units, scales it and the
        /// size to device pixels, converts the position to screen coordinates, then moves this
        /// window's handle. Example: at 150% scale a target at (10,20) sized 400x300 becomes
        /// (15,30) and 600x450 pixels, and the owner's client origin is then added to the position
        /// only.
        /// </summary>
        private void OnSizeLocationChanged()
        {
            Point newLocationInOwner = _placementTarget.TranslatePoint(new Point(0, 0), Owner);
            Point newSizeInOwner = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);

            if (Owner != null)
            {
                var ownerWindow = (HwndSource)PresentationSource.FromVisual(Owner);
                var ownerTransform = ownerWindow.CompositionTarget;

                newLocationInOwner = ownerTransform.TransformToDevice.Transform(newLocationInOwner);
                newSizeInOwner = ownerTransform.TransformToDevice.Transform(newSizeInOwner);
                
                Win32.POINT ownerPositionInScreenInPixels = new Win32.POINT(newLocationInOwner);
                Win32.ClientToScreen(ownerWindow.Handle, ref ownerPositionInScreenInPixels);

                // The size is a width and height, not a position, so it skips ClientToScreen.
                Win32.POINT ownerSizeInScreenInPixels = new Win32.POINT(newSizeInOwner);

                Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, ownerPositionInScreenInPixels.X, ownerPositionInScreenInPixels.Y, ownerSizeInScreenInPixels.X, ownerSizeInScreenInPixels.Y, true);
            }
        }  

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the overlay also closes the main window if that window is still visible.
            if (_mainWindow.IsVisible)
            {
                _mainWindow.Close();
            }
            
            _log.Debug("Leaving WebBrowserOverlay->Window_Closed");
        }        

        private void winFormsBrowserContainer_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Runs when the host element loads, when this window already has an HwndSource. If the
            // setting is on, it switches the window's WPF rendering to software only.
            if (DvSettings.CurrentClientSettings.ForceSoftwareRendering)
            {
                var hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                System.Windows.Interop.HwndTarget hwndTarget = hwndSource.CompositionTarget;
                hwndTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
        }
    }
}
