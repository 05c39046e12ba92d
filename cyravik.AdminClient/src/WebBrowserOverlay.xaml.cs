using System.Windows;
using System.Windows.Forms;
using CefSharp.WinForms;
using cyravik.AdminClient.Connector;
using cyravik.AdminClient.Handlers;
using log4net;

namespace cyravik.AdminClient
{
    /// <summary>
    /// A borderless window over the main window's placement target that carries the (WinForms)
    /// browser with the admin web UI; it follows the target's position and size, so shrinking the
    /// target uncovers the loading screen.
    /// </summary>
    public partial class WebBrowserOverlay : Window
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.AdminClient");

        private readonly FrameworkElement _placementTarget;

        public WebBrowserOverlay(FrameworkElement placementTarget, MainWindow mainWindow, string url)
        {
            InitializeComponent();
            _placementTarget = placementTarget;

            _log.Debug($"Loading admin web UI from {url}");
            ChromiumWebBrowser browser = new ChromiumWebBrowser(url) { Dock = DockStyle.Fill };
            // Legacy binding registers the connector before the first page load, so the page's
            // script finds "desktopConnector" at once.
            browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            winFormsBrowserContainer.Child = browser;

            DesktopConnector = new DesktopConnector(this, winFormsBrowserContainer, browser, mainWindow);
            browser.RequestHandler = new dvRequestHandler(DesktopConnector);
            browser.LifeSpanHandler = new dvLifeSpanHandler();
            browser.JavascriptObjectRepository.Register("desktopConnector", DesktopConnector, isAsync: true);

            Owner = mainWindow;
            mainWindow.LocationChanged += (sender, e) => PlaceOverTarget();
            _placementTarget.SizeChanged += (sender, e) => PlaceOverTarget();
            PlaceOverTarget();
        }

        public DesktopConnector DesktopConnector { get; private set; }

        private void PlaceOverTarget()
        {
            Point topLeft = _placementTarget.PointToScreen(new Point(0, 0));
            PresentationSource source = PresentationSource.FromVisual(_placementTarget);
            if (source?.CompositionTarget != null)
                topLeft = source.CompositionTarget.TransformFromDevice.Transform(topLeft);
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = _placementTarget.ActualWidth;
            Height = _placementTarget.ActualHeight;
        }
    }
}
