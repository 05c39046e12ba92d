// Stand-in for CefSharp (not served): the browser, request and callback interfaces cyravik's handlers
// take. There is no engine behind them here; cyravik's code implements the handler interfaces.
using System;
using System.Security.Cryptography.X509Certificates;

namespace CefSharp
{
    public interface IWebBrowser : IDisposable
    {
    }

    public interface IBrowser : IDisposable
    {
    }

    /// <summary>
    /// Only IsMain and ExecuteJavaScriptAsync here; CefSharp's IFrame also has the frame's URL,
    /// name and navigation members.
    /// </summary>
    public interface IFrame : IDisposable
    {
        bool IsMain { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    /// <summary>
    /// Only Url here; CefSharp's IRequest also carries the method, headers and post data.
    /// </summary>
    public interface IRequest
    {
        string Url { get; set; }
    }

    public interface IResponse
    {
    }

    /// <summary>
    /// No Cancel here, unlike CefSharp's ICallback.
    /// </summary>
    public interface ICallback : IDisposable
    {
        void Continue();
    }

    /// <summary>
    /// Only IsDisposed here; CefSharp's IRequestCallback also has Continue(bool) and Cancel(), so
    /// no request can be allowed or refused through this stub.
    /// </summary>
    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }
    }

    public interface IAuthCallback : IDisposable
    {
    }

    public interface ISelectClientCertificateCallback : IDisposable
    {
    }

    public interface ISslInfo
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
    }

    public interface IBrowserSettings
    {
    }

    public interface IResponseFilter : IDisposable
    {
    }

    public interface ICookieAccessFilter
    {
    }

    public class Cookie
    {
    }

    public interface IResourceHandler : IDisposable
    {
    }

    public interface IResourceRequestHandler : IDisposable
    {
        ICookieAccessFilter GetCookieAccessFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
        IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
        void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl);
        bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
        IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
        void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength);
        bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
    }

    public interface IResourceRequestHandlerFactory
    {
        bool HasHandlers { get; }
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture);
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
        bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback);
        bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback);
        bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback);
        void OnRenderViewReady(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status, int errorCode, string errorMessage);
        void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);
        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    /// <summary>JS binding: objects registered here are callable from the page's script.</summary>
    public interface IJavascriptObjectRepository
    {
        JavascriptBindingSettings Settings { get; }
        void Register(string name, object objectToBind, bool isAsync = false, object options = null);
        /// <summary>Raised when the page asks for an object not yet registered (legacy binding: "Legacy").</summary>
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;
    }

    public class JavascriptBindingEventArgs : EventArgs
    {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string name)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
        }

        public IJavascriptObjectRepository ObjectRepository { get; private set; }
        public string ObjectName { get; private set; }
    }

    /// <summary>The outcome of a script the page evaluated.</summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public bool IsLoading { get; set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
        public string Source { get; set; }
        public int Line { get; set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string FailedUrl { get; set; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public string Url { get; set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public string Url { get; set; }
        public int HttpStatusCode { get; set; }
    }

    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }
}
