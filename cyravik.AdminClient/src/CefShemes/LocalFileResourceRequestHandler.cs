/*
 * Per-request CEF handler for getlocalfile URLs: GetResourceHandler supplies a fresh
 * LocalFileResourceHandler for them, and every other hook returns a neutral value (null, false or
 * Continue) so CEF keeps its default behaviour.
 */
using System.Web;
using CefSharp;
using cyravik.AdminClient.Connector;
using log4net;
using LogManager = log4net.LogManager;

namespace cyravik.AdminClient.CefShemes
{
    public class LocalFileResourceRequestHandler : IResourceRequestHandler
    {
        DesktopConnector _desktopConnector = null;
        /// <summary>
        /// dvRequestHandler and LocalFileResourceHandlerFactory both construct this with null, so
        /// the field can be null.
        /// </summary>
        public LocalFileResourceRequestHandler( DesktopConnector desktopConnector )
        {
            _desktopConnector = desktopConnector;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Null means cookie access for these requests follows CEF's default rules.
        /// </summary>
        public ICookieAccessFilter GetCookieAccessFilter( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request )
        {
            return null;
        }

        /// <summary>
        /// The marker is checked again here, so a URL without it gets null and CEF loads it
        /// normally.
        /// </summary>
        public IResourceHandler GetResourceHandler( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request )
        {
            if ( request.Url.Contains("services/getlocalfile?file=") )
            {
                return new LocalFileResourceHandler();
            }
            else
            {
                return null;
            }
        }

        public IResponseFilter GetResourceResponseFilter( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response )
        {
            return null;
        }

        /// <summary>
        /// Lets the request proceed immediately, unchanged.
        /// </summary>
        public CefReturnValue OnBeforeResourceLoad( IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback )
        {
            return CefReturnValue.Continue;
        }

        public bool OnProtocolExecution( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request )
        {
            return false;
        }

        public void OnResourceLoadComplete( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength )
        {
        }

        public void OnResourceRedirect( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl )
        {
        }

        /// <summary>
        /// False keeps the response as delivered, without redirecting or restarting the request.
        /// </summary>
        public bool OnResourceResponse( IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response )
        {
            return false;
        }
    }
}
