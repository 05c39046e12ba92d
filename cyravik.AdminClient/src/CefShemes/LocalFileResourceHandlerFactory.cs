/*
 * Factory that reports having handlers and returns a LocalFileResourceRequestHandler, with a null
 * connector, for URLs containing the getlocalfile marker; null leaves all other URLs to default
 * handling.
 */
using CefSharp;

namespace cyravik.AdminClient.CefShemes
{
    internal class LocalFileResourceHandlerFactory : IResourceRequestHandlerFactory
    {
        public bool HasHandlers => true;

        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            if (request.Url.Contains("services/getlocalfile?file="))
            {
                return new LocalFileResourceRequestHandler(null);
            }
            else
                return null;
        }

    }

}
