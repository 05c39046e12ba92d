using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using cyravik.Client.Connector;
using log4net;

namespace cyravik.Client.Viewer
{
    /// <summary>
    /// The document viewers (045's ctlViewer) the web client places over its viewer panels: one
    /// borderless window per viewer id, kept over the browser at the panel's position. With
    /// UseViewerWindow the document is also shown in a separate, normal window
    /// ("viewerWindow0"); closing that one tells the web client.
    /// </summary>
    public class ViewerManager : IDisposable
    {
        private const string ViewerWindowId = "viewerWindow0";
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.Viewer");
        private readonly DesktopConnector _desktopConnector;
        private readonly Dictionary<string, Form> _viewerForms = new Dictionary<string, Form>();
        private readonly Dictionary<string, string> _viewerFiles = new Dictionary<string, string>();

        public ViewerManager(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
        }

        public bool UseViewerWindow { get; set; }

        private Control Host
        {
            get { return _desktopConnector.WinFormsBrowserContainer.Child; }
        }

        private ctlViewer GetViewer(string viewerId)
        {
            Form form;
            if (!_viewerForms.TryGetValue(viewerId, out form))
            {
                ctlViewer viewer = new ctlViewer { Dock = DockStyle.Fill };
                if (viewerId == ViewerWindowId)
                {
                    form = new Form { Text = Application.ProductName, StartPosition = FormStartPosition.WindowsDefaultLocation };
                    form.FormClosing += (s, e) =>
                    {
                        // the window is kept for the next document, only hidden
                        e.Cancel = true;
                        form.Hide();
                        _desktopConnector.ViewerWindowClosed();
                    };
                }
                else
                {
                    form = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual };
                }
                form.Controls.Add(viewer);
                _viewerForms[viewerId] = form;
            }
            return (ctlViewer)form.Controls[0];
        }

        /// <summary>
        /// Shows the viewer at the panel's place (page coordinates, scaled to the control's
        /// pixels); inboxFilename loads that local file into it.
        /// </summary>
        public void ShowViewer(string viewerId, int left, int top, int width, int height, string inboxFilename, double scale)
        {
            Host.UIThread(() =>
            {
                try
                {
                    ctlViewer viewer = GetViewer(viewerId);
                    Form form = viewer.FindForm();
                    if (viewerId != ViewerWindowId)
                    {
                        Point location = Host.PointToScreen(new Point((int)(left * scale), (int)(top * scale)));
                        form.Bounds = new Rectangle(location, new Size((int)(width * scale), (int)(height * scale)));
                    }
                    if (!string.IsNullOrEmpty(inboxFilename))
                        LoadIntoViewer(viewerId, viewer, inboxFilename);
                    else if (viewerId == ViewerWindowId && _viewerFiles.Count > 0 && string.IsNullOrEmpty(viewer.FileName))
                        LoadIntoViewer(viewerId, viewer, new List<string>(_viewerFiles.Values)[_viewerFiles.Count - 1]);
                    if (form.Visible)
                        form.BringToFront();
                    else if (viewerId == ViewerWindowId)
                        form.Show();
                    else
                        form.Show(new OwnerWindow(GetAncestor(Host.Handle, GA_ROOT))); // kept above the browser's window
                }
                catch (Exception ex)
                {
                    _log.Error("Error showing viewer control.", ex);
                }
            });
        }

        public void HideViewer(string viewerId)
        {
            Host.UIThread(() =>
            {
                Form form;
                if (_viewerForms.TryGetValue(viewerId, out form))
                    form.Hide();
            });
        }

        /// <summary>Unloads the document and closes the viewer's window.</summary>
        public void UnloadViewer(string viewerId)
        {
            Host.UIThread(() =>
            {
                Form form;
                if (_viewerForms.TryGetValue(viewerId, out form))
                {
                    ((ctlViewer)form.Controls[0]).fncUnLoadFile();
                    _viewerForms.Remove(viewerId);
                    _viewerFiles.Remove(viewerId);
                    form.Dispose();
                }
            });
        }

        /// <summary>Unloads the document, keeping the viewer where it is.</summary>
        public void EmptyViewer(string viewerId)
        {
            Host.UIThread(() =>
            {
                GetViewer(viewerId).fncUnLoadFile();
                _viewerFiles.Remove(viewerId);
            });
        }

        /// <summary>Shows the download's progress in the viewer.</summary>
        public void SetLoading(string viewerId, long bytesReceived, long bytesTotal)
        {
            Host.UIThread(() => GetViewer(viewerId).ShowLoadingScreen(bytesReceived, bytesTotal));
        }

        /// <summary>Loads a downloaded document into the viewer (and into the viewer window when used).</summary>
        public void LoadFile(string viewerId, string fileName)
        {
            Host.UIThread(() =>
            {
                LoadIntoViewer(viewerId, GetViewer(viewerId), fileName);
                if (UseViewerWindow && viewerId != ViewerWindowId)
                    LoadIntoViewer(ViewerWindowId, GetViewer(ViewerWindowId), fileName);
            });
        }

        private void LoadIntoViewer(string viewerId, ctlViewer viewer, string fileName)
        {
            viewer.FileName = fileName;
            viewer.fncLoadFile();
            _viewerFiles[viewerId] = fileName;
        }

        private const uint GA_ROOT = 2;

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, uint flags);

        /// <summary>The browser's top-level (WPF) window as owner of the viewer windows.</summary>
        private class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }

        public void Dispose()
        {
            foreach (Form form in _viewerForms.Values)
            {
                try
                {
                    form.UIThread(() => form.Dispose());
                }
                catch (Exception ex)
                {
                    _log.Debug("Could not close viewer window.", ex);
                }
            }
            _viewerForms.Clear();
        }
    }
}
