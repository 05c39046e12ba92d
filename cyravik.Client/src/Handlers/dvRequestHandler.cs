using System;
using System.Security.Cryptography.X509Certificates;
using CefSharp;
using CefSharp.Enums;
using cyravik.AdminClient.CefShemes;
using cyravik.Client.Connector;

namespace cyravik.Client.Handlers
{
    /// <summary>
    /// Routes resource requests to the resource handlers and passes certificate errors to
    /// OnCertificateErrorEvent subscribers.
    /// </summary>
    internal class dvRequestHandler : IRequestHandler
    {
        private DesktopConnector _desktopConnector;
        /// <summary>
        /// Raised synchronously from OnCertificateError. A subscriber decides about the request by
        /// setting ContinueAsync and using Callback.
        /// </summary>
        public event EventHandler<OnCertificateErrorEventArgs> OnCertificateErrorEvent;

        public dvRequestHandler(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
        }

        /// <summary>
        /// Called when the browser needs credentials from the user.
        /// </summary>
        /// <param name="chromiumWebBrowser">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="originUrl">The origin of the authentication challenge.</param>
        /// <param name="isProxy">If true the host is a proxy server.</param>
        /// <param name="host">The name of the server the authentication challenge is coming from.</param>
        /// <param name="port">The port number of the server.</param>
        /// <param name="realm">If isProxy is true the realm is the realm string of the challenge.</param>
        /// <param name="scheme">If isProxy is true the scheme is the identification of the challenge
        /// type e.g. "basic", "digest", "ntlm", "negotiate".</param>
        /// <param name="callback">
        /// Callback interface used for asynchronous continuation of authentication requests. If you keep a
        /// reference to the IAuthCallback outside of this method you must call Dispose immediately.
        /// </param>
        /// <returns>Return true to handle asynchronously and call IAuthCallback.Continue once
        /// the decision is reached or false to cancel authentication with default handling.</returns>
        public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host,
          int port, string realm, string scheme, IAuthCallback callback)
        {
            // Disposing the callback and returning false cancels authentication, so credentials
            // are never supplied here.
            callback.Dispose();
            return false;
        }

        /// <summary>
        /// Called on the CEF IO thread before a resource request is initiated.
        /// </summary>
        /// <param name="chromiumWebBrowser">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="frame">An instance of IFrame</param>
        /// <param name="request">An instance of IRequest</param>
        /// <param name="isNavigation">represents the request was a navigation</param>
        /// <param name="isDownload">represents the request was a download</param>
        /// <param name="requestInitiator">is the initiator of the request</param>
        /// <param name="disableDefaultHandling">If set to Disables default handling on the request,
        /// useful for asynchronous processing. In this case the result must eventually call either
        /// Continue or Cancel, regardless of the value of this parameter. if its left unchanged
        /// default handling will take place for this request.</param>
        /// <returns>An instance of IResourceRequestHandler or null</returns>
        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, bool isNavigation, bool isDownload, string requestInitiator,
            ref bool disableDefaultHandling)
        {
            // Urls containing services/getlocalfile?file= are served by
            // LocalFileResourceRequestHandler. Every other request gets a new
            // dvResourceRequestHandler, which watches for the web client style resource.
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
        /// Called on the UI thread before browser navigation. Return true to cancel
        /// the navigation or false to allow the navigation to proceed. The request
        /// object cannot be modified in this callback.
        /// </summary>
        /// <param name="chromiumWebBrowser">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="frame">An instance of IFrame</param>
        /// <param name="request">An instance of IRequest</param>
        /// <param name="userGesture">true if the navigation was initiated
        /// through a user gesture (e.g. mouse click) opposed to a http redirect.</param>
        /// <param name="isRedirect">true if the navigation is a redirect.</param>
        /// <returns>To cancel the navigation return true otherwise return false.</returns>
        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture,
            bool isRedirect)
        {
            // Every navigation is allowed.
            return false;
        }

        /// <summary>
        /// Called on the UI thread before OnBeforeBrowse in certain limited cases
        /// where navigating a new or different browser might be desirable.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="frame">An instance of IFrame</param>
        /// <param name="targetUrl">the url that was requested</param>
        /// <param name="targetDisposition">Where the page should open e.g. WindowOpenDisposition.SavetoDisk</param>
        /// <param name="userGesture">true if the window open request was initiated from a user gesture (such as
        /// right-click menu or middle-click on a link) otherwise false.</param>
        /// <returns>
        /// To cancel the navigation return true otherwise return false to allow it to proceed.
        /// </returns>
        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl,
          WindowOpenDisposition targetDisposition, bool userGesture)
        {
            // Every open-from-tab request is allowed.
            return false;
        }

        /// <summary>
        /// Called on the UI thread when a client certificate is being requested for
        /// authentication.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="isProxy">Indicates whether the host is an HTTPS proxy or the origin server.</param>
        /// <param name="host">The hostname of the server requesting a certificate.</param>
        /// <param name="port">The port number of</param>
        /// <param name="certificates">List of client certificates that can be chosen by the user. Cef will not cache the provided IX509Certificates instances. Be sure to dispose getAuthenticateCallback callback and contained IX509Certificates instances when done selecting certificate. Do not call Dispose on the provided IX509Certificates instances because they does are owned by CEF.</param>
        /// <param name="callback">
        /// Callback interface used to select a client certificate for authentication.
        /// If you keep a reference to the ISelectClientCertificateCallback outside of this method you must call Dispose immediately.
        /// </param>
        /// <returns>Return true to continue the request and call Select with the ISelectClientCertificateCallback or null for no certificate. Return false to use the default behavior which is to use no certificate and cancel the request.</returns>
        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port,
            X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            // False selects the default behaviour, which is to use no certificate and cancel the
            // request.
            return false;
        }

        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo,
          IRequestCallback callback)
        {
            var args = new OnCertificateErrorEventArgs(browserControl, browser, errorCode, requestUrl, sslInfo, callback);

            // With no subscriber, ContinueAsync stays false.
            OnCertificateErrorEvent?.Invoke(this, args);
            // If no subscriber took over, the callback is disposed here and false is returned,
            // which cancels the request. A subscriber that sets ContinueAsync owns the callback
            // and must later call Continue or Cancel on it.
            if (!args.ContinueAsync && !callback.IsDisposed)
            {
                callback.Dispose();
            }

            // True allows possibly async processing
            return args.ContinueAsync;

        }

        /// <summary>
        /// Called on the UI thread when a plugin has crashed.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="pluginPath">path to the plugin</param>
        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        }

        /// <summary>
        /// Called when the render process terminates unexpectedly.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="status">indicates how the process terminated</param>
        /// <param name="errorCode">the error that would be displayed for http status errors</param>
        /// <param name="errorMessage">British English message indicating the error/status</param>
        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status, int errorCode, string errorMessage)
        {
            
        }

        /// <summary>
        /// Called immediately after the render process successfully handles a previously issued
        /// call to create a render process view.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
            
        }

        /// <summary>
        /// Called when JavaScript requests a specific storage quota size.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="originUrl">URL being added to quota</param>
        /// <param name="newSize">the new size that will be added to quota</param>
        /// <param name="callback">Callback interface used to handle a request for quota increase.</param>
        /// <returns>return false for default handling (no quota increase), otherwise return true and execute callback on the CEF UI thread to increase or decrease quota for the requesting origin.</returns>
        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize,
            IRequestCallback callback)
        {
            // Disposing the callback and returning false keeps the default, so no quota increase
            // is granted.
            callback.Dispose();
            return false;
        }

        /// <summary>
        /// Called when the DOM of the main frame is available.
        /// </summary>
        /// <param name="chromiumWebBrowser">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
    }
}
