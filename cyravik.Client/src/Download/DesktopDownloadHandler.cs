using System.IO;
using CefSharp;
using log4net;

namespace cyravik.Client.Download
{
    /// <summary>
    /// Takes the downloads the page starts itself (links, not the client's download sets): each is
    /// saved into the temp folder without a dialog and opened once complete.
    /// </summary>
    public class DesktopDownloadHandler : IDownloadHandler
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.Download");
        private DownloadManager _downloadManager;

        internal void SetDownloadManager(DownloadManager downloadManager)
        {
            _downloadManager = downloadManager;
        }

        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            return true;
        }

        public bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // Continue cannot be called on a disposed callback. The using releases the callback
            // once the path is handed over.
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    // An empty suggested name falls back to "download", so GetUniqueFileName
                    // always gets a base name and an extension to split.
                    string name = string.IsNullOrEmpty(downloadItem.SuggestedFileName) ? "download" : downloadItem.SuggestedFileName;
                    string target = clsHelper.GetUniqueFileName(clsHelper.GetTempFolder(), Path.GetFileNameWithoutExtension(name), Path.GetExtension(name));
                    _log.DebugFormat("Browser download {0} to {1}", downloadItem.Url, target);
                    // false makes the browser save without a save-as dialog, straight to the path
                    // built from the temp folder.
                    callback.Continue(target, false);
                }
            }
            return true;
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // OnDownloadUpdated fires many times per download, and only the completed call is
            // handed on. Until SetDownloadManager has run, finished files are saved but not
            // opened.
            if (downloadItem.IsComplete && _downloadManager != null)
            {
                _downloadManager.BrowserDownloadCompleted(downloadItem.FullPath);
            }
        }
    }
}
