/*
 * Request handler that mostly keeps CEF defaults: navigation, redirects and responses pass
 * through, cookies are always allowed, and certificate errors, authentication and quota requests
 * are declined. Its one active decision is GetResourceRequestHandler, which routes getlocalfile
 * URLs to the local file handler and gives every other request a dvResourceRequestHandler carrying
 * the connector.
 */
using System.Security.Cryptography.X509Certificates;
using CefSharp;
using CefSharp.Handler;
using cyravik.AdminClient.CefShemes;
using cyravik.AdminClient.Connector;
using log4net;
using LogManager = log4net.LogManager;

namespace cyravik.AdminClient.Handlers
{
    internal class dvRequestHandler : IRequestHandler
    {
        /// <summary>
        /// Passed to each dvResourceRequestHandler so style requests can update the connector's
        /// color theme.
        /// </summary>
        private DesktopConnector _desktopConnector;
        public dvRequestHandler( DesktopConnector desktopConnector )
        {
            _desktopConnector = desktopConnector;
        }

        public bool OnOpenUrlFromTab( IWebBrowser browserControl, IBrowser browser, IFrame frame,
            string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture )
        {
            // False lets CEF open URLs from a tab in its usual way.
            return false;
        }

        public bool OnCertificateError( IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode,
            string requestUrl, ISslInfo sslInfo, IRequestCallback callback )
        {
            // Returning false cancels the request on any certificate error; the callback is
            // disposed without being continued.
            using ( callback )
            {
                return false;
            }
        }

        public void OnPluginCrashed( IWebBrowser browserControl, IBrowser browser, string pluginPath )
        {
        }

        public bool GetAuthCredentials( IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy,
            string host, int port, string realm, string scheme, IAuthCallback callback )
        {
            // No credentials are supplied: false cancels the authentication request.
            using ( callback )
            {
                return false;
            }
        }

        public void OnRenderProcessTerminated( IWebBrowser browserControl, IBrowser browser,
            CefTerminationStatus status, int errorCode, string errorMessage )
        {
        }

        public bool OnQuotaRequest( IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize,
            IRequestCallback callback )
        {
            // False declines every storage quota request.
            using ( callback )
            {
                return false;
            }
        }

        public void OnResourceRedirect( IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            IResponse response, ref string newUrl )
        {
        }

        public bool OnProtocolExecution( IWebBrowser browserControl, IBrowser browser, string url )
        {
            // False means external protocol URLs are not handed to the OS from here.
            return false;
        }

        public void OnRenderViewReady( IWebBrowser browserControl, IBrowser browser )
        {
        }

        public bool OnResourceResponse( IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            IResponse response )
        {
            return false;
        }

        public IResponseFilter GetResourceResponseFilter( IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IRequest request,
            IResponse response )
        {
            return null;
        }

        public void OnResourceLoadComplete( IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength )
        {
        }

        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port,
            X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            // False leaves client certificate selection to CEF's default.
            return false;
        }

        public bool OnBeforeBrowse( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool userGesture,
            bool isRedirect )
        {
            // False lets every navigation proceed.
            return false;
        }

        public bool CanGetCookies( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request )
        {
            // Cookies may be read and written for every request.
            return true;
        }

        public bool CanSetCookie( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            Cookie cookie )
        {
            return true;
        }

        public void OnDocumentAvailableInMainFrame( IWebBrowser chromiumWebBrowser, IBrowser browser )
        {
        }
        /// <summary>
        /// Creates a new handler per request and never returns null. The marker matches as a
        /// substring anywhere in the URL; matching URLs get a LocalFileResourceRequestHandler with
        /// no connector, all others a dvResourceRequestHandler.
        /// </summary>
        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            if (request.Url.Contains("services/getlocalfile?file="))
            {
                return new LocalFileResourceRequestHandler(null);
            }
            else
            {
                return new dvResourceRequestHandler(_desktopConnector);
            }
        }

        /// <summary>
        /// This overload, keyed by origin URL, likewise declines every credential request.
        /// </summary>
        public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            using ( callback )
            {
                return false;
            }
        }
    }
}
