using System;
using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using cyravik.Client.CustomControls;
using log4net;

namespace cyravik.Client
{
    /// <summary>
    /// The client's window: the native menu in the title bar, the web client (browser overlay)
    /// over the placement target and the loading screen beneath it while the web client loads.
    /// </summary>
    public partial class MainWindow : TabControlWindow
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client");
        private WebBrowserOverlay _webBrowserOverlay;
        private DispatcherTimer _connectionTimer;

        public MainWindow()
        {
            InitializeComponent();
            Title = System.Windows.Forms.Application.ProductName;
        }

        /// <summary>The DPI scale of the window (1 at 96 dpi), to turn its units into pixels.</summary>
        public double ScaleX
        {
            get
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                return source?.CompositionTarget.TransformToDevice.M11 ?? 1;
            }
        }

        public double ScaleY
        {
            get
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                return source?.CompositionTarget.TransformToDevice.M22 ?? 1;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _loadingScreen.Start();
            _webBrowserOverlay = new WebBrowserOverlay(_webBrowserPlacementTarget, this);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _connectionTimer?.Stop();
            if (_webBrowserOverlay != null)
            {
                _webBrowserOverlay.DesktopConnector.Dispose();
                _webBrowserOverlay.Close();
            }
        }

        /// <summary>
        /// Called with the HTTP status of a main-frame load that did not bring the web client
        /// (404, 503, or 0 for "not detected yet"): every two seconds the server is asked again,
        /// and once it answers the web client is loaded anew. A status of 0 at the start of a load
        /// only stops a running wait. Callable from any thread.
        /// </summary>
        public void WaitForConnection(int httpStatusCode)
        {
            // the browser reports its loads on its own threads; the timer belongs to the window's
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<int>(WaitForConnection), httpStatusCode);
                return;
            }
            if (httpStatusCode == 0)
            {
                _connectionTimer?.Stop();
                _connectionTimer = null;
                return;
            }
            if (_connectionTimer != null)
                return;
            _log.DebugFormat("Web client not reachable (status {0}), waiting for the server.", httpStatusCode);
            _connectionTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            _connectionTimer.Tick += (sender, e) =>
            {
                if (ServerAnswers())
                {
                    _connectionTimer.Stop();
                    _connectionTimer = null;
                    _webBrowserOverlay.DesktopConnector.Browser.Load(DvSettings.GetCompleteServerUrl());
                }
            };
            _connectionTimer.Start();
        }

        private static bool ServerAnswers()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(DvSettings.GetCompleteServerUrl());
                request.Method = "HEAD";
                request.Timeout = 1500;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>Brings the window to the front (restored if minimised); callable from any thread.</summary>
        public void BringToFront()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (WindowState == WindowState.Minimized)
                    WindowState = WindowState.Normal;
                Activate();
                Topmost = true;
                Topmost = false;
                Focus();
            }));
        }

        /// <summary>Takes the web client's colours for the window; callable from any thread.</summary>
        public void SetColorTheme(Color color1, Color color1Light40, Color color1Light20, Color color2)
        {
            Dispatcher.Invoke(() =>
            {
                Application.Current.Resources["ThemeColor1Brush"] = new SolidColorBrush(color1);
                Application.Current.Resources["ThemeColor1Light40Brush"] = new SolidColorBrush(color1Light40);
                Application.Current.Resources["ThemeColor1Light20Brush"] = new SolidColorBrush(color1Light20);
                Application.Current.Resources["ThemeColor2Brush"] = new SolidColorBrush(color2);
            });
        }
    }
}
