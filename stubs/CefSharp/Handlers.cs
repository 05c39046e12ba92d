// Stand-in for CefSharp (not served): the dialog, keyboard, drag and download handler interfaces a
// browser host implements, with the callback and data types they take. Without an engine nothing
// calls them here; the host's implementations can be called directly.
using System;
using System.Collections.Generic;
using CefSharp.Enums;

namespace CefSharp
{
    public interface IFileDialogCallback : IDisposable
    {
        void Continue(List<string> filePaths);
        void Cancel();
    }

    public interface IDialogHandler
    {
        bool OnFileDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFileDialogMode mode, string title, string defaultFilePath, IReadOnlyCollection<string> acceptFilters, IReadOnlyCollection<string> acceptExtensions, IReadOnlyCollection<string> acceptDescriptions, IFileDialogCallback callback);
    }

    public interface IKeyboardHandler
    {
        bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
        bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
    }

    public interface IDragData : IDisposable
    {
    }

    /// <summary>A region of the page that drags the window (CSS app-region).</summary>
    public struct DraggableRegion
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Draggable { get; set; }
    }

    public interface IDragHandler
    {
        bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask);
        void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions);
    }

    /// <summary>A download the browser runs: its source, target file and progress.</summary>
    public class DownloadItem
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public string OriginalUrl { get; set; }
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public string MimeType { get; set; }
        public bool IsValid { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
        public long ReceivedBytes { get; set; }
        public long TotalBytes { get; set; }
        public int PercentComplete { get; set; }
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Cancel();
        void Pause();
        void Resume();
    }

    public interface IDownloadHandler
    {
        bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod);
        bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    /// <summary>Process-wide switches of the engine.</summary>
    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }
    }
}
