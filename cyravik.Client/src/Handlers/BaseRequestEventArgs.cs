using System;
using CefSharp;

namespace cyravik.Client.Handlers
{
    /// <summary>
    /// A BaseRequestEventArgs
    /// </summary>
    /// <seealso cref="T:System.EventArgs"/>
    public abstract class BaseRequestEventArgs : EventArgs
    {
        /// <summary>
        /// A BaseRequestEventArgs
        /// </summary>
        /// <param name="chromiumWebBrowser">Chromium web browser.</param>
        protected BaseRequestEventArgs(IWebBrowser chromiumWebBrowser, IBrowser browser) {
            // Both values are stored as given, without a null check. The private setters keep them
            // fixed for the life of the event arguments.
            ChromiumWebBrowser = chromiumWebBrowser;
            Browser = browser;
        }

        /// <summary>
        /// Gets the chromium web browser.
        /// </summary>
        /// <value>The chromium web browser.</value>
        public IWebBrowser ChromiumWebBrowser { get; private set; }

        /// <summary>
        /// Gets the browser.
        /// </summary>
        /// <value>The browser.</value>
        public IBrowser Browser { get; private set; }
    }


}
