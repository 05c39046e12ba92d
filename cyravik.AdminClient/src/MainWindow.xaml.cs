using System;
using System.Configuration;
using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using cyravik.Services.Branding;
using log4net;

namespace cyravik.AdminClient
{
    /// <summary>
    /// The admin client's window: main-menu tabs and service status on top, the admin web UI
    /// (browser overlay) over the placement target, the loading screen beneath it.
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.AdminClient");

        /// <summary>The admin web UI of cyravik.Admin, e.g. http://localhost:36280/admin/services/web.</summary>
        private readonly string _adminUrl = ConfigurationManager.AppSettings["AdminUrl"];

        private WebBrowserOverlay _webBrowserOverlay;
        private DispatcherTimer _connectionTimer;

        public MainWindow()
        {
            InitializeComponent();
            Title = $"{ClientBrandManager.GlobalProfile.ProductName} Admin";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _loadingScreen.Start();
            _webBrowserOverlay = new WebBrowserOverlay(_webBrowserPlacementTarget, this, _adminUrl);
            _webBrowserOverlay.Show();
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
        /// Called while the admin service is away (e.g. restarting): asks every two seconds until
        /// the admin web UI answers again, then reloads it.
        /// </summary>
        public void WaitForConnection()
        {
            if (_connectionTimer != null)
                return;
            _connectionTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            _connectionTimer.Tick += (sender, e) =>
            {
                if (AdminServiceAnswers())
                {
                    _connectionTimer.Stop();
                    _connectionTimer = null;
                    _log.Debug("Admin service answers again, reloading.");
                    _webBrowserOverlay.DesktopConnector.Browser.Load(_adminUrl);
                }
            };
            _connectionTimer.Start();
        }

        /// <summary>Called from the browser's request thread when the web UI loads its style.</summary>
        public void SetColorTheme(Color color1, Color color1Light1, Color color1Light2, Color color2)
        {
            Dispatcher.Invoke(() =>
            {
                Resources["Color1Brush"] = new SolidColorBrush(color1);
                Resources["Color1Light1Brush"] = new SolidColorBrush(color1Light1);
                Resources["Color1Light2Brush"] = new SolidColorBrush(color1Light2);
                Resources["Color2Brush"] = new SolidColorBrush(color2);
            });
        }

        private bool AdminServiceAnswers()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_adminUrl);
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
    }
}
