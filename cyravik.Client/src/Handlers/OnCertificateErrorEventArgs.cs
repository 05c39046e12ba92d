using CefSharp;

namespace cyravik.Client.Handlers
{
    /// <summary>
    /// Event arguments for a certificate error raised by the browser.
    /// </summary>
    /// <seealso cref="BaseRequestEventArgs"/>
    public class OnCertificateErrorEventArgs : BaseRequestEventArgs
    {
        /// <summary>
        /// A OnCertificateErrorEventArgs
        /// </summary>
        /// <param name="chromiumWebBrowser">Chromium web browser.</param>
        /// <param name="browser">The browser.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="requestUrl">The request url.</param>
        /// <param name="sslInfo">The ssl info.</param>
        /// <param name="callback">The request callback.</param>
        public OnCertificateErrorEventArgs(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
            : base(chromiumWebBrowser, browser)
        {
            ErrorCode = errorCode;
            RequestUrl = requestUrl;
            SSLInfo = sslInfo;
            // Callback is exposed so that a subscriber which sets ContinueAsync can later continue
            // or cancel the request itself.
            Callback = callback;
            // ContinueAsync starts false. Unless a subscriber sets it,
            // dvRequestHandler.OnCertificateError disposes the callback and returns false, which
            // cancels the request.
            ContinueAsync = false;
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public CefErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Gets the request url.
        /// </summary>
        public string RequestUrl { get; private set; }

        /// <summary>
        /// Gets the ssl info.
        /// </summary>
        public ISslInfo SSLInfo { get; private set; }

        /// <summary>
        /// Gets the request callback.
        /// </summary>
        public IRequestCallback Callback { get; private set; }

        /// <summary>
        /// Gets or sets whether the request is continued asynchronously.
        /// </summary>
        public bool ContinueAsync { get; set; }
    }
}
