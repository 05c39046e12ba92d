/*
 * Life-span handler that keeps browsing in the one embedded browser: no popup window is ever
 * created, and web popups open externally instead.
 */
using System.Diagnostics;
using CefSharp;

namespace cyravik.AdminClient.Handlers
{
    internal class dvLifeSpanHandler : ILifeSpanHandler
    {
        /// <summary>
        /// False lets the browser close normally.
        /// </summary>
        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            return false;
        }

        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public bool OnBeforePopup(
            IWebBrowser chromiumWebBrowser,
            IBrowser browser,
            IFrame frame,
            string targetUrl,
            string targetFrameName,
            WindowOpenDisposition targetDisposition,
            bool userGesture,
            IPopupFeatures popupFeatures,
            IWindowInfo windowInfo,
            IBrowserSettings browserSettings,
            ref bool noJavascriptAccess,
            out IWebBrowser newBrowser )
        {
            if ( System.Uri.TryCreate( targetUrl, System.UriKind.Absolute, out System.Uri uri )
                && ( uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps ) )
                Process.Start( targetUrl );

            newBrowser = null;  
            // True cancels creation of the CEF popup window for every target.
            return true;
        }
    }
}
