using CefSharp;
using CefSharp.Handler;
using cyravik.Client.Edit;
using cyravik.Client.Connector;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Resources;
using cyravik.Client.Helper;
using log4net;
using cyravik.Client.Handlers;
using Microsoft.Win32;

namespace cyravik.Client.Handlers
{
    /// <summary>
    /// Answers the browser's file chooser. An Open dialog first takes a file queued by SetNextFile
    /// or SetNextInboxFile; otherwise it shows a single-file open dialog.
    /// </summary>
    internal class dvDialogHandler : IDialogHandler
    {
        private object _nextFileLock = new object();
        private string _nextFile;
        private DesktopConnector _desktopConnector = null;

        public dvDialogHandler()
        {
        }

        internal void SetDesktopConnector(DesktopConnector desktopConnector)
        {
            _desktopConnector = desktopConnector;
        }

        public void SetNextFile(string fileInfoJson)
        {
            lock (_nextFileLock)
            {
                // Only FullPathFileName is taken from the JSON. Unlike SetNextInboxFile, the path
                // is not checked for existence.
                clsOpenFile of = fileInfoJson.FromJson<clsOpenFile>();
                _nextFile = of.FullPathFileName;
            }
        }

        /// <summary>
        /// Called to run a file chooser dialog. Only called if 1 of either
        /// - page.ShowOpenFileDialog = true
        /// - settings.FileDialogMode HasFlag FileDialogMode.OpenFile
        /// is enabled. If you would like to handle this scenario see the
        /// OnFileDialog method in CefSharp.Wpf\Example\Handlers\DialogHandler.cs
        /// Return true to continue the request and call FileDialogCallback.Continue() when
        /// the file chooser dialog is complete. Return false to cancel the request.
        /// </summary>
        /// <param name="chromiumWebBrowser">the ChromiumWebBrowser instance</param>
        /// <param name="browser">an instance of IBrowser</param>
        /// <param name="mode">indicates the mode of the file dialog</param>
        /// <param name="title">the title to be used for the dialog or null to use the default</param>
        /// <param name="defaultFilePath">the path with optional directory and/or file name component to use as the default or null to use the default</param>
        /// <param name="acceptFilters">a list of filters the user is restricted to selecting</param>
        /// <param name="acceptExtensions">
        /// contains lists of file extensions that are represented by the filter at the same
        /// index in the <paramref name="acceptFilters"/> parameter Each extension must start with
        /// a ".".
        /// </param>
        /// <param name="acceptDescriptions">
        /// contains lists of descriptions that are represented by the filter at the same
        /// index in the <paramref name="acceptFilters"/> parameter
        /// </param>
        /// <param name="callback">callback interface that must be executed when the file selection is complete</param>
        /// <returns>Return true to continue or false to cancel.</returns>
        public bool OnFileDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFileDialogMode mode, string title, string defaultFilePath, IReadOnlyCollection<string> acceptFilters, IReadOnlyCollection<string> acceptExtensions, IReadOnlyCollection<string> acceptDescriptions, IFileDialogCallback callback)
        {
            List<string> lstFiles = null;
            if (mode == CefFileDialogMode.Open)
            {
                lock (_nextFileLock)
                {
                    // A queued file serves exactly one Open dialog and is then cleared, so the
                    // next dialog falls back to the interactive chooser.
                    if (!String.IsNullOrEmpty(_nextFile))
                    {
                        lstFiles = new List<string> { _nextFile };
                        _nextFile = null;
                        callback.Continue(lstFiles);
                        return true;
                    }
                    else
                    {
                        // The dialog is shown while the lock is held. SetNextFile and
                        // SetNextInboxFile block until it closes.
                        OpenFileDialog ofd = new OpenFileDialog();
                        ofd.CheckFileExists = true;
                        ofd.Multiselect = false;
                        ofd.CheckPathExists = true;
                        var result = ofd.ShowDialog();
                        if (result.HasValue && result.Value == true)
                        {
                            lstFiles = new List<string> { ofd.FileName };
                            callback.Continue(lstFiles);
                            return true;
                        }
                    }
                }
            }
            lstFiles = null;
            // A cancelled Open dialog cancels the callback. Other modes return false so CEF shows
            // its own chooser.
            if (mode == CefFileDialogMode.Open)
            {
                callback.Cancel();
                return true;
            }
            return false;
        }

        internal void SetNextInboxFile(string filename)
        {
            lock (_nextFileLock)
            {
                // A path that does not exist is ignored and leaves any file queued earlier in
                // place.
                if (File.Exists(filename))
                {
                    _nextFile = filename;
                }
            }
        }
    }
}
