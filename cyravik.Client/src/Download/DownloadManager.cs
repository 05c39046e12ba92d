using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using cyravik.Client.Connector;
using cyravik.Contract.Dto;
using log4net;
using ServiceStack;

namespace cyravik.Client.Download
{
    /// <summary>
    /// Runs the download sets the web client starts (InitDownloadSet) and hands every finished
    /// document on by the set's purpose: into a viewer, opened or checked out for editing, opened
    /// from the temp folder, attached to a mail, stapled in the scan window, or exported.
    /// </summary>
    public class DownloadManager : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.Download");
        private readonly DesktopConnector _desktopConnector;
        private readonly List<DownloadSet> _runningSets = new List<DownloadSet>();

        public DownloadManager(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
        }

        /// <summary>
        /// Starts downloading the objects (a JSON list of dtoObjectsBase) for the purpose (a
        /// DownloadPurpose name); viewerId names the viewer that shows a Viewer download.
        /// </summary>
        public void InitDownloadSet(string purpose, string downloadObjectsJson, string viewerId)
        {
            DownloadSet set = new DownloadSet
            {
                PurposeOfSet = (DownloadPurpose)Enum.Parse(typeof(DownloadPurpose), purpose, true),
                Items = new List<DownloadElement>()
            };
            // Without a user session every element sends Guid.Empty.
            string sessionGuid = _desktopConnector.GetUserSession()?.Sessionguid;
            string defaultFolder = clsHelper.GetTempFolder();
            // Open and Checkout go to the system open folder. Every other purpose except Export
            // keeps the temp folder.
            if (set.PurposeOfSet == DownloadPurpose.Open || set.PurposeOfSet == DownloadPurpose.Checkout)
            {
                defaultFolder = _desktopConnector.GetSystemOpenFolder();
            }
            else if (set.PurposeOfSet == DownloadPurpose.Export)
            {
                // an export goes to a folder the user picks; a cancelled choice downloads nothing
                defaultFolder = AskForExportFolder();
                if (defaultFolder == null)
                    return;
            }
            // A null list yields an empty set, which is still registered and started.
            foreach (dtoObjectsBase dvObject in downloadObjectsJson.FromJson<List<dtoObjectsBase>>() ?? new List<dtoObjectsBase>())
            {
                DownloadElement element = new DownloadElement(set, dvObject, defaultFolder) { SessionGuid = sessionGuid };
                // viewerId is captured per set, so progress and the loaded file reach the viewer
                // that asked for them.
                element.DownloadUpdated += (s, e) => OnDownloadUpdated(e, viewerId);
                element.DownloadCompleted += (s, e) => OnDownloadCompleted(e, viewerId);
                element.DownloadError += (s, e) => OnDownloadError(e);
                set.Items.Add(element);
            }

            // The lock is needed because the background task removes the set on another thread
            // while Dispose may be iterating.
            lock (_runningSets)
                _runningSets.Add(set);
            // This runs without being awaited. Failures are only logged, and the finally always
            // removes the set so Dispose never cancels a finished one.
            Task.Run(async () =>
            {
                try
                {
                    await set.StartDownloadAsync(defaultFolder);
                }
                catch (Exception ex)
                {
                    _log.Error("Download set failed.", ex);
                }
                finally
                {
                    lock (_runningSets)
                        _runningSets.Remove(set);
                }
            });
        }

        private string AskForExportFolder()
        {
            string folder = null;
            // The dialog runs on the main window's UI thread. Invoke blocks until it closes, so
            // folder is set before the return.
            _desktopConnector.CurrentMainWindow.Dispatcher.Invoke(new Action(() =>
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                        folder = dialog.SelectedPath;
                }
            }));
            return folder;
        }

        private void OnDownloadUpdated(DownloadUpdatedEventArgs e, string viewerId)
        {
            DownloadElement element = e.UpdatedDownloadElement;
            if (element.ParentDownloadSet.PurposeOfSet == DownloadPurpose.Viewer && !string.IsNullOrEmpty(viewerId) && element.BytesTotal > 0)
            {
                _desktopConnector.CurrentViewerManager.SetLoading(viewerId, element.BytesReceived, element.BytesTotal);
            }
        }

        private void OnDownloadCompleted(DownloadCompletedEventArgs e, string viewerId)
        {
            DownloadElement element = e.CompletedDownloadElement;
            DownloadSet set = element.ParentDownloadSet;
            try
            {
                switch (set.PurposeOfSet)
                {
                    case DownloadPurpose.Viewer:
                        _desktopConnector.CurrentViewerManager.LoadFile(viewerId, element.LocalFileName);
                        break;
                    case DownloadPurpose.Open:
                    case DownloadPurpose.Checkout:
                        _desktopConnector.CurrentEditManager.OpenDocProcess(element);
                        break;
                    case DownloadPurpose.Temp:
                        _desktopConnector.CurrentOpenFileHelper.OpenFile(element.LocalFileName, DownloadPurpose.Temp);
                        break;
                    case DownloadPurpose.Mail:
                        // Mail, attachment and staple wait for the whole set so that all files are
                        // passed in a single call.
                        if (e.IsSetComplete)
                            _desktopConnector.CurrentMailClient.SendMail(GetFiles(set), string.Join(", ", set.Items.Select(i => i.DvObject.Name)));
                        break;
                    case DownloadPurpose.Attachment:
                        if (e.IsSetComplete)
                            _desktopConnector.CurrentMailClient.AddAttachments(GetFiles(set));
                        break;
                    case DownloadPurpose.Staple:
                        if (e.IsSetComplete)
                            _desktopConnector.ShowScanWindow(true, null, null, null, GetFiles(set).ToJson(), true);
                        break;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Could not hand on downloaded file {element.LocalFileName} ({set.PurposeOfSet}).", ex);
            }
        }

        private void OnDownloadError(DownloadErrorEventArgs e)
        {
            DownloadSet set = e.ErrorDownloadElement.ParentDownloadSet;
            // one message per set, however many of its documents fail
            if (!set.ErrorReported)
            {
                // The flag is set before the message, so failures of later documents in the set
                // show nothing.
                set.ErrorReported = true;
                _desktopConnector.ShowMessage("desktop.message.DownloadError");
            }
        }

        private static List<string> GetFiles(DownloadSet set)
        {
            return set.Items.Select(i => i.LocalFileName).ToList();
        }

        /// <summary>A download the page started itself (a link) has been saved: it is opened.</summary>
        internal void BrowserDownloadCompleted(string fullPath)
        {
            _desktopConnector.CurrentOpenFileHelper.OpenFile(fullPath, DownloadPurpose.Temp);
        }

        public void Dispose()
        {
            // Each running set is cancelled. Their tasks still run Remove afterwards, which does
            // nothing on the cleared list.
            lock (_runningSets)
            {
                foreach (DownloadSet set in _runningSets)
                    set.Cancel();
                _runningSets.Clear();
            }
        }
    }
}
