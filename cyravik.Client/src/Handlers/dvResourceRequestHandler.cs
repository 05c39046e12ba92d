using CefSharp;
using CefSharp.Handler;
using cyravik.Client.Connector;
using System.Text.RegularExpressions;

namespace cyravik.Client.Handlers
{
    /// <summary>
    /// A dvResourceRequestHandler can be used to detect all requests to webclient related ressources.
    /// It recognizes the loading of the webclient style resource.
    /// </summary>
    /// <seealso cref="ResourceRequestHandler" />
    public class dvResourceRequestHandler : ResourceRequestHandler
    {
        private DesktopConnector _desktopConnector = null;

        /// <summary>
        /// A dvResourceRequestHandler
        /// </summary>
        /// <param name="desktopConnector">The desktop connector.</param>
        public dvResourceRequestHandler(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
        }

        /// <summary>
        /// Called before a resource is loaded.
        /// To allow the resource to load normally return CefReturnValue.Continue.
        /// To redirect the resource to a new url populate the redirectUrl property
        /// and return CefReturnValue.Continue.
        /// If you wish to cancel the request you have two options
        /// - return CefReturnValue.Cancel
        /// - return CefReturnValue.Continue and call request.Cancel() immediately
        /// You can control how the resource response is handled in IResponseFilter, see
        /// GetResourceResponseFilter
        /// Multiple the remote resource request will be resumed
        /// after the response from the delegate is received.
        /// Do not keep a reference to the IRequestCallback outside of this method.
        /// Example of setting Referer in the case that it has not already been set:
        /// <code>
        /// if(string.IsNullOrEmpty(request.ReferrerUrl))
        ///     request.SetReferrer("http://google.com", ReferrerPolicy.Default);
        /// return CefReturnValue.Continue;
        /// </code>
        /// To allow the resource to be loaded normally return CefReturnValue.Continue.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control representing the browser</param>
        /// <param name="browser">An instance of IBrowser</param>
        /// <param name="frame">An instance of IFrame</param>
        /// <param name="request">An instance of IRequest</param>
        /// <param name="callback">
        /// Callback interface used for asynchronous continuation of url requests. If you keep a reference to
        /// the IRequestCallback outside of this method you must call Dispose immediately.
        /// </param>
        protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            // If the callback is already disposed, detection is skipped, but the request still
            // continues because the return value below does not depend on it.
            if (!callback.IsDisposed)
            {
                // The callback is never used to resume the request later; the decision is returned
                // synchronously, so it is disposed once this block ends.
                using (callback)
                {
                    // Matches the style request whose query has Color1 and Color2 as six hex
                    // digits each, e.g.
                    // .../webclient/cyravik/resources/style?Color1=1A2B3C&Color2=FFFFFF. Case is
                    // ignored, and any text may come before or after.
                    Match m = Regex.Match(request.Url, @".*webclient/cyravik/resources/style\?Color1=([A-Fa-f0-9]{6})&Color2=([A-Fa-f0-9]{6}).*", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        // The flag is only ever set to true here. Requests that do not match never
                        // reset it.
                        _desktopConnector.WebclientDetected = true;
                    }
                }
            }
            // Every request is allowed to load. This handler only observes.
            return CefReturnValue.Continue;
        }
    }
}
