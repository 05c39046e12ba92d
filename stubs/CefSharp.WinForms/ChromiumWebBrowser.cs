// Stand-in for CefSharp.WinForms (not served): ChromiumWebBrowser as a plain WinForms control. A Chromium
// engine is a host that can't be had here, so nothing renders and no script runs: Load keeps the address,
// registered JS objects are kept, script sent to the main frame is dropped and script evaluation
// answers "not successful"; the page events are never raised.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly MainFrame _mainFrame = new MainFrame();

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            JavascriptObjectRepository = new ObjectRepository();
        }

        public string Address { get; private set; }

        public IRequestHandler RequestHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public IDialogHandler DialogHandler { get; set; }

        public IKeyboardHandler KeyboardHandler { get; set; }

        public IDragHandler DragHandler { get; set; }

        public event EventHandler IsBrowserInitializedChanged;

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null, bool useImmediatelyInvokedFuncExpression = false)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No browser engine: the script was not run." });
        }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; private set; }

        public void Load(string url)
        {
            Address = url;
        }

        public IFrame GetMainFrame()
        {
            return _mainFrame;
        }

        private class MainFrame : IFrame
        {
            public bool IsMain
            {
                get { return true; }
            }

            public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
            {
            }

            public void Dispose()
            {
            }
        }

        private class ObjectRepository : IJavascriptObjectRepository
        {
            private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

            public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

            public event EventHandler<JavascriptBindingEventArgs> ResolveObject;

            public void Register(string name, object objectToBind, bool isAsync = false, object options = null)
            {
                _objects[name] = objectToBind;
            }
        }
    }
}
