/*
 * Bridges the embedded Chromium web client and the native desktop side. The constructor creates
 * the download, viewer, scan, edit, menu, plugin, inbox, update and run-query managers, hands
 * itself to each, and then publishes itself through a static instance. The web page calls the
 * public methods, which mostly forward to those managers, and results go back by running
 * JavaScript in the browser's main frame. Login, auto-login and connection state live in flags
 * that the page sets through SetLoggedIn, FinishedLoading, AutoLoginFinished and LogoutDone.
 * Dispose asks the page to log out, polls that flag briefly, then disposes managers and clears the
 * temp folder.
 */
using CefSharp;
using CefSharp.WinForms;
using cyravik.Services.Branding;
using cyravik.Client.Download;
using cyravik.Client.Edit;
using cyravik.Client.Handlers;
using cyravik.Client.Helper;
using cyravik.Client.Helper.UploadHelper;
using UploadFile = cyravik.AutoProfiler.Logic.UploadHelper.UploadFile;
using cyravik.Client.Inbox;
using cyravik.Client.Mail;
using cyravik.Client.Menu;
using cyravik.Client.Plugins;
using cyravik.Client.RunQuery;
using cyravik.Client.Scan;
using cyravik.Client.ScanModuleCommon;
using cyravik.Client.Update;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Contract.Plugins.AuthenticationModulePlugin.Windows;
using cyravik.Contract.Plugins.ClientPlugin;
using log4net;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace cyravik.Client.Connector
{
    /// <summary>
    /// Implements IDisposable so shutdown can log the user out through the page before the owned
    /// managers are disposed and nulled.
    /// </summary>
    public class DesktopConnector : IDisposable
    {
        /// <summary>
        /// One static logger named "cyravik.Client" is shared by every instance; Log also writes
        /// messages from the page here with a "CEF:" prefix.
        /// </summary>
        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Client");
        /// <summary>
        /// Set as the last step of the constructor and read through Instance, so it stays null
        /// until one connector is fully built, and a later construction replaces it.
        /// </summary>
        public static DesktopConnector _instance;
        private WebBrowserOverlay _webBrowserOverlay;
        private System.Windows.Forms.Integration.WindowsFormsHost _winFormsBrowserContainer;
        /// <summary>
        /// Captured from the synchronization context of the thread that runs the constructor.
        /// </summary>
        private TaskScheduler _taskScheduler;
        private bool _webClientDetected = false;
        private ChromiumWebBrowser _browser;
        private MainWindow _mainWindow;
        /// <summary>
        /// Stays null until SetServiceExtensionUploadRoutes receives non-blank JSON;
        /// GetServiceExetensionUploadRoutes returns it as is.
        /// </summary>
        private List<dtoServiceextensionuploadroute> _serviceExtensionUploadRoutes;
        private dtoUsersessions _userSession;
        private dtoRegisteredsystems _currentRegisteredSystem;
        private List<dtoRegisteredsystems> _registeredSystemList;
        private List<dtoRegisteredsystems> _availableRegisteredSystemList;
        private DispatcherSynchronizationContext _context;
        private DownloadManager _downloadManager;
        private cyravik.Client.Viewer.ViewerManager _viewerManager;
        private MenuManager _menuManager;
        private InboxManager _inboxManager;
        private ScanManager _scanManager;
        private EditManager _editManager;
        private UpdateManager _updateManager;
        private RunQueryManager _runQueryManager;
        private ClientPluginManager _clientPluginManager;
        private MailClient _mailClient;
        /// <summary>
        /// Counter behind GetNextDownloadId; the post-increment there makes the first id 0.
        /// </summary>
        private int _nextDownloadId = 0;
        /// <summary>
        /// Starts true because the loading screen is treated as running at startup; StartLoading
        /// and StopLoading consult it so the screen is only started or stopped on a real change.
        /// </summary>
        private bool _loadMaskRunning = true;
        private bool _isLoggedIn = false;
        /// <summary>
        /// Holds the inverse of AutoLoginRunning, so true here means no auto-login is in progress.
        /// </summary>
        private bool _autoLoginFinished = true;
        private bool _connected = false;
        private ColorTheme _colorTheme;
        /// <summary>
        /// Construction time; NewVersion compares file creation times against it to mark files from
        /// an earlier session.
        /// </summary>
        private DateTime _startedTimeStamp;
        /// <summary>
        /// DateTime.MinValue means no shutdown is pending; SetShutdownRequested stores the request
        /// time and ResetShutdownRequested restores MinValue.
        /// </summary>
        private DateTime _shutdownRequested = DateTime.MinValue;
        private OpenFileHelper _openFileHelper;
        /// <summary>
        /// Set by FinishedLoading after plugin UIs load, so later calls from the page, for example
        /// after a reload, do not load them again.
        /// </summary>
        internal bool PluginUIsLoaded = false;


        public DesktopConnector(
            WebBrowserOverlay webBrowserOverlay,
            System.Windows.Forms.Integration.WindowsFormsHost winFormsBrowserContainer,
            ChromiumWebBrowser browser,
            MainWindow mainWindow)
        {
            // The delegate accepts a server certificate only when there are no SSL policy errors.
            // It is added with += to the process-wide ServicePointManager, so it applies to every
            // HttpWebRequest in the process, and each constructed connector adds one more
            // delegate.
            ServicePointManager.ServerCertificateValidationCallback += delegate (object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
            // Both ServicePointManager settings are process-wide; SystemDefault leaves the choice
            // of TLS version to the operating system.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            _webBrowserOverlay = webBrowserOverlay;
            _winFormsBrowserContainer = winFormsBrowserContainer;
            // FromCurrentSynchronizationContext throws InvalidOperationException when the current
            // thread has no synchronization context, so the connector has to be built on the UI
            // thread.
            _taskScheduler = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
            _mainWindow = mainWindow;
            _browser = browser;
            _loadMaskRunning = true;
            _startedTimeStamp = DateTime.Now;
            this.Connected = false;
            _downloadManager = new DownloadManager(this);
            // The download manager is only wired in when the browser uses the desktop download
            // handler type; any other handler never reaches it.
            if (_browser.DownloadHandler is DesktopDownloadHandler)
            {
                (_browser.DownloadHandler as DesktopDownloadHandler).SetDownloadManager(_downloadManager);
            }
            // SetNextFile and SetNextInboxFile later cast DialogHandler to dvDialogHandler and
            // call it directly, so they depend on this handler type being installed.
            if (_browser.DialogHandler is dvDialogHandler)
            {
                (_browser.DialogHandler as dvDialogHandler).SetDesktopConnector(this);
            }
            // Each manager receives this instance, but _instance is only assigned at the end, so
            // code running inside these constructors that reads DesktopConnector.Instance sees the
            // previous value or null.
            _viewerManager = new cyravik.Client.Viewer.ViewerManager(this);
            _scanManager = new ScanManager(this);
            _editManager = new EditManager(this);
            _menuManager = new MenuManager(this);
            _clientPluginManager = new ClientPluginManager(this);
            _inboxManager = new InboxManager(this);
            _updateManager = new UpdateManager(this);
            _runQueryManager = new RunQueryManager(this);
            _openFileHelper = new OpenFileHelper(this);
            // Uses CurrentMainWindow, which is only valid because _mainWindow was assigned above;
            // the mail client gets the main window's dispatcher.
            _mailClient = new MailClient(DvSettings.CurrentClientSettings.MailClient, CurrentMainWindow.Dispatcher);
            _log.Info(_mailClient.GetInfo());
            // Published last so that Instance never exposes a partly built connector.
            _instance = this;
        }

        public static DesktopConnector Instance
        {
            get
            {
                return _instance;
            }
        }

        internal MainWindow CurrentMainWindow
        {
            get { return _mainWindow; }
            set
            {
                _mainWindow = value;
            }
        }


        internal DownloadManager CurrentDownloadManager
        {
            get { return _downloadManager; }
        }

        internal cyravik.Client.Viewer.ViewerManager CurrentViewerManager
        {
            get { return _viewerManager; }
        }

        public MenuManager MenuManager
        {
            get
            {
                return _menuManager;
            }
        }

        internal InboxManager CurrentInboxManager
        {
            get { return _inboxManager; }
        }

        internal ScanManager CurrentScanManager
        {
            get { return _scanManager; }
        }

        internal EditManager CurrentEditManager
        {
            get { return _editManager; }
        }
        internal MailClient CurrentMailClient
        {
            get { return _mailClient; }
        }

        internal System.Windows.Forms.Integration.WindowsFormsHost WinFormsBrowserContainer
        {
            get { return _winFormsBrowserContainer; }
        }

        internal ChromiumWebBrowser Browser
        {
            get
            {
                return _browser;
            }
        }

        /// <summary>
        /// The getter returns the stored theme; the setter may replace the assigned value with
        /// brand colors before pushing it to the window.
        /// </summary>
        internal ColorTheme ColorTheme
        {
            get
            {
                return _colorTheme;
            }
            set
            {
                // When the brand profile forbids custom colors, the assigned value is ignored and
                // the brand's product colors are used instead. Those are stored without '#', so
                // for example "1A2B3C" becomes "#1A2B3C" before ColorTranslator.FromHtml parses
                // it.
                if (ClientBrandManager.GlobalProfile.Restrictions.AllowCustomColors == false)
                {
                    _colorTheme = new ColorTheme() { Color1 = System.Drawing.ColorTranslator.FromHtml("#" + ClientBrandManager.GlobalProfile.ProductColor1), Color2 = System.Drawing.ColorTranslator.FromHtml("#" + ClientBrandManager.GlobalProfile.ProductColor2) };
                }
                else
                {
                    _colorTheme = value;
                }
                // Runs after every assignment, including the brand override, so the main window
                // always shows the stored theme.
                SetColorTheme();
            }
        }

        internal ClientPluginManager ClientPluginManager
        {
            get { return _clientPluginManager; }
        }

        /// <summary>
        /// Set to false in the constructor and to true by FinishedLoading; the setter only logs the
        /// new state.
        /// </summary>
        internal bool Connected
        {
            get
            {
                return _connected;
            }
            set
            {
                _connected = value;
                if (_connected)
                {
                    _log.Debug("Desktopconnector is connected.");
                }
                else
                {
                    _log.Debug("Desktopconnector is disconnected.");
                }
            }
        }

        internal UpdateManager CurrentUpdateManager
        {
            get { return _updateManager; }
        }

        internal RunQueryManager RunQueryManager
        {
            get { return _runQueryManager; }
        }
        internal bool WebclientDetected
        {
            get
            {
                return _webClientDetected;
            }
            set
            {
                _webClientDetected = value;
            }
        }
        /// <summary>
        /// Logs only on a change, and a change to true while auto-login runs also ends the
        /// auto-login. Dispose polls the backing field to wait for logout.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return _isLoggedIn;
            }
            set
            {
                // Only a real change logs and can end auto-login; the value is stored either way.
                if (value != _isLoggedIn)
                {
                    if (AutoLoginRunning && value == true)
                    {
                        AutoLoginRunning = false;
                    }
                    _log.DebugFormat(value ? "Client is logged" : "Client is logged out");
                }
                _isLoggedIn = value;
            }
        }

        /// <summary>
        /// Stored inverted in _autoLoginFinished; AutoLoginFinished and a successful login both set
        /// it to false.
        /// </summary>
        public bool AutoLoginRunning
        {
            get
            {
                return !_autoLoginFinished;
            }
            set
            {
                if (!value == _autoLoginFinished)
                {
                    _log.DebugFormat(value ? "Autologin started" : "Autologin stopped");
                }
                _autoLoginFinished = !value;
            }
        }

        /// <summary>
        /// Returns the time at which the constructor ran.
        /// </summary>
        public DateTime getStartedTimeStamp
        {
            get { return _startedTimeStamp; }
        }
        public DateTime ShutdownRequested
        {
            get
            {
                return _shutdownRequested;
            }

            set
            {
                _shutdownRequested = value;
            }
        }

        public void SetShutdownRequested()
        {
            ShutdownRequested = DateTime.Now;
        }
        public void ResetShutdownRequested()
        {
            ShutdownRequested = DateTime.MinValue;
        }



        /// <summary>
        /// The three registered-system properties return whatever the Set... methods last parsed,
        /// and each is null until its first non-blank JSON arrives.
        /// </summary>
        public List<dtoRegisteredsystems> RegisteredSystemList
        {
            get
            {
                return _registeredSystemList;
            }
        }
        public List<dtoRegisteredsystems> AvailableRegisteredSystemList
        {
            get
            {
                return _availableRegisteredSystemList;
            }
        }
        public dtoRegisteredsystems CurrentRegisteredSystem
        {
            get
            {
                return _currentRegisteredSystem;
            }
        }
        public cyravik.Client.Edit.OpenFileHelper CurrentOpenFileHelper
        {
            get { return _openFileHelper; }
            set { _openFileHelper = value; }
        }
        public string GetDesktopClientVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return version.ToString();
        }

        #region Viewer methods
        /// <summary>
        /// Maps page coordinates into browser coordinates when clientHeight is given.
        /// </summary>
        public void ShowViewer(string viewerId, int left, int top, int width, int height, string inboxFilename = null, int clientHeight = 0)
        {
            double scale = 1;
            if (clientHeight > 0)
            {
                // The cast to double comes before the division, so the scale is fractional: a
                // browser 900 high and a client 600 high give 1.5. A clientHeight of 0 or less
                // keeps the scale at 1.
                scale = (double)_browser.Height / clientHeight;
            }
            _viewerManager.ShowViewer(viewerId, left, top, width, height, inboxFilename, scale);
            // With a separate viewer window enabled, the same rectangle and file are shown a
            // second time under the id "viewerWindow0".
            if (_viewerManager.UseViewerWindow)
            {
                _viewerManager.ShowViewer("viewerWindow0", left, top, width, height, inboxFilename, scale);
            }
        }
        public void HideViewer(string viewerId)
        {
            // Dispose nulls _viewerManager, so a call that arrives afterwards is ignored;
            // UnloadViewer guards the same way.
            if (_viewerManager != null)
            {
                _viewerManager.HideViewer(viewerId);
            }
        }
        public void UnloadViewer(string viewerId)
        {
            if (_viewerManager != null)
            {
                _viewerManager.UnloadViewer(viewerId);
            }
        }
        #endregion

        #region download methods
        /// <summary>
        /// The download set is registered first. Only when a viewer id is given is that viewer
        /// emptied and set to a loading progress of 0 of 1.
        /// </summary>
        public void InitDownloadSet(string purpose, string downloadObjectsJson, string viewerId)
        {
            _downloadManager.InitDownloadSet(purpose, downloadObjectsJson, viewerId);
            if (string.IsNullOrEmpty(viewerId) == false)
            {
                _viewerManager.EmptyViewer(viewerId);
                _viewerManager.SetLoading(viewerId, 0, 1);
            }
        }
        public int GetNextDownloadId()
        {
            // Returns the current value and then increments it, so calls yield 0, 1, 2 and so on.
            return (_nextDownloadId++);
        }
        #endregion

        #region ProcFile methods
        public void SetProcFileState(string procFilename, string newState)
        {
            // newState must name a FileState member, case-sensitively; any other text makes
            // Enum.Parse throw ArgumentException back to the caller.
            _editManager.SetState(procFilename, (FileState)Enum.Parse(typeof(FileState), newState));
        }
        #endregion

        #region upload methods
        /// <summary>
        /// Passes the JSON file info to the dialog handler.
        /// </summary>
        public void SetNextFile(string jsonOpenFileInfo)
        {
            (this.Browser.DialogHandler as dvDialogHandler).SetNextFile(jsonOpenFileInfo);
        }

        public void FocusProcFileProcess(string procFilename)
        {
            _editManager.FocusProcFileProcess(procFilename);
        }
        #endregion

        #region scan
        public void SetSelectedObject(string selectedObjectDtoJson, string mode, bool isValidScanTarget)
        {
            _scanManager.SetSelectedObject(selectedObjectDtoJson, mode, isValidScanTarget);
        }

        /// <summary>
        /// Without filesToStapleJson the array holds one null entry, not zero entries.
        /// </summary>
        public void ShowScanWindow(bool createIfNeeded = true, string selectedObjectDtoJson = null, string mode = null, string uploadRouteDtoJson = null, string filesToStapleJson = null, bool deleteSourceFiles = false)
        {
            string[] filesToStaple = new string[1];
            if (filesToStapleJson != null)
            {
                filesToStaple = filesToStapleJson.FromJson<string[]>();
            }
            // The work runs as a task off the calling thread. scanWindowLoaded is only sent to the
            // page after ShowScanWindow has returned.
            Task t = Task.Factory.StartNew(() =>
            {
                _scanManager.ShowScanWindow(createIfNeeded, selectedObjectDtoJson, mode, uploadRouteDtoJson, filesToStaple, deleteSourceFiles);
                // ExecuteJavaScriptAsync sends the script without waiting for a result, as do all
                // the other page calls in this class.
                _browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.scanWindowLoaded();");
            }
            );
        }
        #endregion
        #region inbox
        /// <summary>
        /// Transfers the current inbox data to the webclient.
        /// </summary>
        public void GetInboxContents()
        {
            _inboxManager.TransferInboxData();
        }

        public void SetNextInboxFile(string filename)
        {
            (this.Browser.DialogHandler as dvDialogHandler).SetNextInboxFile(filename);
        }

        /// <summary>
        /// this upload handler is called after the browser uploaded one file from the given inbox
        /// Because webclient uploads the files from inbox as chunks, this method is called for each chunk uploaded!!!!
        /// finally the file is deleted
        /// </summary>
        public void InboxFileUploadFinished(string filename)
        {
            // A missing file is ignored, so later chunk calls for a file that is already deleted
            // do nothing. Inbox data is only sent again after a successful delete, and a failed
            // delete is logged.
            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                    _inboxManager.TransferInboxData();
                }
                catch (Exception ex)
                {
                    _log.Error($"Could not delete inbox file {filename}", ex);
                }
            }

        }

        /// <summary>
        /// this upload handler is called after the browser uploaded files from the given inbox
        /// The uploaded files are deleted, the inbox data is transferred again and the inbox loading mask is hidden.
        /// </summary>
        public void InboxFileUploadsFinished(string jsonFilenames)
        {
            // The JSON is parsed on the caller's thread, and the deletes and inbox transfer run in
            // a task.
            string[] filenames = jsonFilenames.FromJson<string[]>();
            Task t = Task.Factory.StartNew(() =>
            {
                if (filenames != null)
                {
                    // The inbox timer is paused for the whole deletion loop and a single data
                    // transfer, then resumed. A file that fails to delete is logged and the loop
                    // goes on.
                    _inboxManager.PauseTimer();
                    foreach (string filename in filenames)
                    {
                        if (File.Exists(filename))
                        {
                            try
                            {
                                File.Delete(filename);
                            }
                            catch (Exception ex)
                            {
                                _log.Error($"Could not delete inbox file {filename}", ex);
                            }
                        }
                    }
                    _inboxManager.TransferInboxData();
                    _inboxManager.ResumeTimer();
                }
                // The inbox loading mask is hidden even when the filename list parsed to null.
                _browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.Core.application.getController('Navigation').setInboxLoadingMaskVisibility(false);");
            }
            );
        }


        public void OpenInboxFile(string filename)
        {
            // Nonexistent paths are ignored. Each call builds its own OpenFileHelper instead of
            // using CurrentOpenFileHelper and opens the file with the Checkout purpose.
            if (File.Exists(filename))
            {
                OpenFileHelper openFileHelper = new OpenFileHelper(this);
                openFileHelper.OpenFile(filename, DownloadPurpose.Checkout);
            }
        }

        public void OpenWithInboxFile(string filename)
        {
            if (File.Exists(filename))
            {
                OpenFileHelper openFileHelper = new OpenFileHelper(this);
                // Same as OpenInboxFile, but the settings force the open-with choice.
                openFileHelper.OpenFile(filename, DownloadPurpose.Checkout, new OpenFileSettings() { AlwaysOpenWith = true });
            }
        }

        public void SetInboxFolderExpanded(string folder, bool expanded)
        {
            _inboxManager.SetInboxFolderExpanded(folder, expanded);
        }
        public void RemoveInbox(string jsonInboxConfigurationEntry)
        {
            // A JSON parse error or a manager error is logged and swallowed, so the page gets no
            // failure signal; AddInbox behaves the same way.
            try
            {
                InboxConfigurationEntry ice = jsonInboxConfigurationEntry.FromJson<InboxConfigurationEntry>();
                _inboxManager.RemoveInbox(ice);
            }
            catch (Exception ex)
            {
                _log.Error("Could not remove Inbox.", ex);
            }
        }
        public void AddInbox(string jsonInboxConfigurationEntry)
        {
            try
            {
                InboxConfigurationEntry ice = jsonInboxConfigurationEntry.FromJson<InboxConfigurationEntry>();
                _inboxManager.AddInbox(ice);
            }
            catch (Exception ex)
            {
                _log.Error("Could not add Inbox.", ex);
            }
        }

        #endregion
        #region menu

        public void InitializeMenu()
        {
            // The menu is initialized first, then the first tab is selected.
            _menuManager.Init();
            _menuManager.SelectedTabIndex = 0;
        }

        #endregion

        #region client ui
        public void NotifyMainMenuTabChange(int tabIndex)
        {
            // Forwards the tab index reported by the page to the menu manager's passive setter.
            _menuManager.SetTabIndexPassive(tabIndex);
        }

        #region startStopLoading
        private void StartLoading()
        {
            // The _loadMaskRunning guard makes repeated StartLoading calls harmless; StopLoading
            // mirrors it.
            if (_loadMaskRunning == false)
            {
                _mainWindow._loadingScreen.Start();
                _loadMaskRunning = true;
            }
        }

        private void StopLoading()
        {
            if (_loadMaskRunning == true)
            {
                _mainWindow._loadingScreen.Stop();
                _loadMaskRunning = false;
            }
        }

        private void HideLoading()
        {

            // In WPF a NaN Height or Width means automatic sizing, so the browser placement target
            // grows back to its layout size once the loading screen is collapsed.
            _mainWindow._loadingScreen.Visibility = System.Windows.Visibility.Collapsed;
            _mainWindow._webBrowserPlacementTarget.Height = Double.NaN;
            _mainWindow._webBrowserPlacementTarget.Width = Double.NaN;
        }

        private void ShowLoading()
        {
            _mainWindow._loadingScreen.Visibility = System.Windows.Visibility.Visible;
            // Shrinks the browser placement target to 1 by 1 so that the visible loading screen
            // takes over the window.
            _mainWindow._webBrowserPlacementTarget.Height = 1;
            _mainWindow._webBrowserPlacementTarget.Width = 1;
        }

        private void StopAndHideLoading()
        {
            // Stops the animation before the screen is collapsed; StartAndShowLoading uses the
            // reverse order.
            StopLoading();
            HideLoading();
        }

        private void StartAndShowLoading()
        {
            StartLoading();
            ShowLoading();
        }
        #endregion

        #region dispatched versions of start stop loading
        /// <summary>
        /// Each dispatched variant starts a new thread that blocks on Dispatcher.Invoke, so the
        /// caller returns at once while the UI work runs on the main window's dispatcher at Normal
        /// priority.
        /// </summary>
        public void DispatcherStartLoading()
        {
            ThreadStart ts = new ThreadStart(() =>
            {
                _mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(StartLoading));
            });
            Thread t = new Thread(ts);
            t.Start();
        }

        public void DispatcherStopLoading()
        {
            ThreadStart ts = new ThreadStart(() =>
            {
                _mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(StopLoading));
            });
            Thread t = new Thread(ts);
            t.Start();
        }

        public void DispatcherShowLoading()
        {
            ThreadStart ts = new ThreadStart(() =>
            {
                _mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(ShowLoading));
            });
            Thread t = new Thread(ts);
            t.Start();
        }
        public void DispatcherHideLoading()
        {
            ThreadStart ts = new ThreadStart(() =>
            {
                _mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(HideLoading));
            });
            Thread t = new Thread(ts);
            t.Start();
        }

        public void DispatcherStartAndShowLoading()
        {
            ThreadStart ts = new ThreadStart(() =>
            {
                // WaitForConnection(0) and StartAndShowLoading are invoked one after the other on
                // the same thread, both synchronously, so the second only starts once the first
                // has finished on the dispatcher.
                _mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action<int>(_mainWindow.WaitForConnection), 0);
                _mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(StartAndShowLoading));
            });
            Thread t = new Thread(ts);
            t.Start();
        }
        public void DispatcherStopAndHideLoading()
        {
            ThreadStart ts = new ThreadStart(() =>
            {
                _mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(StopAndHideLoading));
            });
            Thread t = new Thread(ts);
            t.Start();
        }
        #endregion
        #endregion
        #region login/logout
        public void SetLoggedIn(bool loggedIn)
        {
            _log.Debug("Set logged in to:" + loggedIn.ToString());
            // Goes through the IsLoggedIn setter, so logging and the end of auto-login are handled
            // there.
            this.IsLoggedIn = loggedIn;
        }

        public void FinishedLoading()
        {
            _log.Debug("Webclient sent finished loading message.");
            // The page has finished loading, so the connector counts as connected from now on.
            this.Connected = true;
            if (_isLoggedIn == false && DvSettings.CurrentClientSettings.SingleSignOn)
            {
                if (DvSettings.CurrentClientSettings.SingleSignOn == true)
                {
                    // The configured alias is the default. When exactly one available registered
                    // system is known its alias is used instead: a list holding only "prod" sends
                    // initSingleSignOn('prod').
                    string sys = DvSettings.CurrentClientSettings.ServerSystemAlias;
                    if (AvailableRegisteredSystemList != null)
                    {
                        if (AvailableRegisteredSystemList.Count == 1)
                        {
                            sys = AvailableRegisteredSystemList.First().Systemalias;
                        }
                    }
                    Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.initSingleSignOn('{sys}');");
                }
            }
            else
            {
                // Reached when the user is logged in or single sign-on is off. With single sign-on
                // pending, the loading screen stays up here.
                DispatcherStopAndHideLoading();
            }
            if (_isLoggedIn)
            {
                // A failed load is logged and leaves PluginUIsLoaded false, so the next
                // FinishedLoading call while logged in tries again.
                if (PluginUIsLoaded == false)
                {
                    try
                    {
                        //if this processFinishedLoading is called by the webclient again (e.g. with F5) the plugins should be loaded only once
                        _clientPluginManager.LoadAndInitClientPluginUIs();
                        PluginUIsLoaded = true;
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Error while loading plugin uis. Details:", ex);
                    }
                }
                else
                {
                    _log.Debug("Plugin UIs already loaded.");
                }
            }
            // Both settings are pushed on every call. UseBrowserForFileExtensions arrives in the
            // page as a quoted string, while DisableClickprofiler is lowercased so that it arrives
            // as a true or false literal.
            Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.useBrowserForFileExtensions='{DvSettings.CurrentClientSettings.UseBrowserForFileExtensions}';");
            Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.disableClickprofiler={DvSettings.CurrentClientSettings.DisableClickprofiler.ToString().ToLower()};");
        }

        public void LogoutDone()
        {
            _log.Debug("Logout done.");
            // Called by the page after logout; Dispose waits for this flag to turn false.
            this.IsLoggedIn = false;
        }
        #endregion
        #region single sign on
        public void DoSingleSignOn(int servicePort, int authModuleConfId)
        {
            // Only the host of the configured server URL is kept, and it is combined with the
            // given port into a .NET Remoting TCP URI.
            string host = new Uri(DvSettings.CurrentClientSettings.ServerUrl).Host;
            string uri = $"tcp://{host}:{servicePort}/dvSsoServiceURI";
            TcpChannel _Channel = new TcpChannel();
            try
            {
                // RegisterChannel throws when an equal channel is already registered, for example
                // on a second call, and that exception is deliberately ignored.
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(_Channel, true);
            }
            catch (Exception)
            {
            }
            // Activator.GetObject only creates a proxy; the connection is first made by
            // GetSSOToken, so connection failures surface in the try block below.
            var _SsoServiceObject = (ISingleSignOnService)Activator.GetObject(
                typeof(ISingleSignOnService),
                uri
                );
            try
            {
                string token = _SsoServiceObject.GetSSOToken();
                Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.loginSingleSignOn('{token}',{authModuleConfId});");
            }
            catch (Exception ex)
            {
                _log.Error("Error executing single sign on.", ex);
                // On failure a message dialog is queued at ContextIdle. A false result shuts the
                // application down, and any other result reloads the server URL.
                CurrentMainWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool? r = null;
                    CustomMessage cm = new CustomMessage { Owner = Application.Current.MainWindow };
                    r = cm.ShowDialog();
                    if (r == false)
                    {
                        Application.Current.Shutdown();
                    }
                    else
                    {
                        Browser.Load(DvSettings.GetCompleteServerUrl());
                    }
                }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);


            }
        }
        public void CancelSingleSignOn()
        {
            _log.Error("Error executing single sign on.(possible JavaScriptError)");
            // Same dialog flow as a failed DoSingleSignOn: a false result shuts down, anything
            // else reloads the server URL.
            CurrentMainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                bool? r = null;
                CustomMessage cm = new CustomMessage { Owner = Application.Current.MainWindow };
                r = cm.ShowDialog();
                if (r == false)
                {
                    Application.Current.Shutdown();
                }
                else
                {
                    Browser.Load(DvSettings.GetCompleteServerUrl());
                }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
        }

        public bool IsSingleSignOnActive()
        {
            // Reads the client setting directly, so it reflects the setting and not whether a
            // sign-on is running.
            return DvSettings.CurrentClientSettings.SingleSignOn;
        }
        #endregion

        #region auto login
        public void ProcessAutoLoginInformation(string queryParameters, string authenticationModuleConfiguration, string authenticationInformation, bool reloadUi)
        {
            // The query parameters must contain the key "MODULE"; without it the dictionary lookup
            // below throws KeyNotFoundException.
            Dictionary<string, string> dicQueryParameters = queryParameters.FromJson<Dictionary<string, string>>();
            dtoAuthenticationmoduleconfiguration ameConfig = authenticationModuleConfiguration.FromJson<dtoAuthenticationmoduleconfiguration>();
            AuthenticationInformation ameInformation = authenticationInformation.FromJson<AuthenticationInformation>();
            List<AuthenticationInformationValue> values = ameInformation.Values;

            _log.Debug("Client sent AutoLogin information.(ProcessAutoLoginInformation)");
            // Nothing is sent to the page unless a client plugin is registered under the module
            // name. The plugin may change or replace the value list through the ref parameter
            // before it is serialized.
            if (ClientPluginManager.ClientPluginInstances.ContainsKey(dicQueryParameters["MODULE"]))
            {
                IClientPlugin clientPlugin = ClientPluginManager.ClientPluginInstances[dicQueryParameters["MODULE"]];
                clientPlugin.GetAutoLoginInformation(dicQueryParameters, ref values);
                _log.Debug("Calling doAutoLogin.");
                // The configuration, values and query parameters are inserted as JSON literals,
                // and reloadUi as a bare true or false.
                Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.doAutoLogin({ameConfig.ToJson()},{values.ToJson()},{dicQueryParameters.ToJson()},{(reloadUi ? "true" : "false") });");
            }
        }
        public void AutoLoginFinished(bool success)
        {
            _log.DebugFormat(success ? "Autologin successful" : "Autologin failed");
            // A failed auto-login deletes every run-query file. The running flag is cleared
            // whatever the outcome.
            if (success == false)
            {
                _runQueryManager.DeleteAllDvRunQueryFiles();
            }
            AutoLoginRunning = false;
        }
        public bool IsAutoLoginActive()
        {
            return AutoLoginRunning;
        }
        #endregion

        #region drag and drop import
        public void StartStackImport(string guid, string parentDvObject)
        {
            var dragHandler = _browser.DragHandler as dvDragHandler;
            // The drag handler keeps the last drag data under its guid. parentDvObject is pasted
            // into the script unchanged, so it must already be a valid JSON value.
            List<dtoObjectsBase> list = dragHandler.GetLastDragData(guid);
            Browser.GetMainFrame().ExecuteJavaScriptAsync("cyravik.logic.ActionController.call('actStackImport', [" + parentDvObject + "," + list.ToJson() + "]);");
            // The main window is brought to front after the import is handed to the page.
            _mainWindow.BringToFront();
        }

        public void StartStackImportFromInbox(string files, string parentDvObject)
        {
            var dragHandler = _browser.DragHandler as dvDragHandler;
            // The JSON array of inbox paths is turned into object DTOs by the inbox manager before
            // being passed to the same import action.
            List<dtoObjectsBase> list = _inboxManager.GetFileList(files.FromJson<string[]>()).ToList();
            Browser.GetMainFrame().ExecuteJavaScriptAsync("cyravik.logic.ActionController.call('actStackImport', [" + parentDvObject + "," + list.ToJson() + "]);");
        }
        #endregion

        #region upload
        /// <summary>
        /// Passed to HttpUploadHelper.Upload as the progress callback, so the page receives the
        /// byte count for each upload id.
        /// </summary>
        public void UpdateProgress(int uploadId, long bytesDone)
        {
            Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.updateUploadProgress({uploadId},{bytesDone});");
        }
        public void UploadDocument(int uploadId, string docUploadGuid, string filename, string serviceUrl)
        {
            Task t = Task.Factory.StartNew(() =>
            {
                var success = false;
                string uri = null;
                try
                {
                    // The target is the service URL's fileupload endpoint with the upload guid as
                    // a query parameter.
                    uri = $"{DvSettings.GetCompleteServiceUrl()}/fileupload?guid={docUploadGuid}";
                    UploadFile uploadfile = new UploadFile(filename);
                    NameValueCollection nvc = new NameValueCollection();
                    HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(uri);
                    wr.KeepAlive = true;
                    // Turning off write buffering together with KeepAlive lets the file stream go
                    // out through the helper instead of being held in memory first.
                    wr.AllowWriteStreamBuffering = false;
                    HttpWebResponse webResponse = HttpUploadHelper.Upload(wr, new UploadFile[] { uploadfile }, nvc, uploadId, UpdateProgress);
                    // The response body is read to the end and its stream disposed before the
                    // status is checked.
                    using (Stream responseStream = webResponse.GetResponseStream()) responseStream.ReadFully();
                    // Success needs status 200 and also a status description of exactly "OK"; a
                    // 200 with any other description counts as failure.
                    success = webResponse.StatusCode == HttpStatusCode.OK && webResponse.StatusDescription == "OK";
                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        _log.WarnFormat("Upload received HTTP status code {0} {1}", webResponse.StatusCode, webResponse.StatusDescription);
                    }
                }
                catch (Exception e)
                {
                    _log.ErrorFormat("Error while uploading file. Please check service url. {0} / Exception details: {1}", uri, e.ToString());
                }
                if (success == false)
                {
                    // The message box is shown on the task's thread and blocks it, so the page
                    // only receives uploadDocumentFinished after the box is dismissed.
                    MessageBox.Show("Error during file upload");
                }
                // Sent whatever the outcome, with the success flag lowercased into a JavaScript
                // literal.
                Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.uploadDocumentFinished({uploadId},{success.ToString().ToLower()});");
            }
            );
        }
        #endregion

        #region new version
        public void StartNewVersion(string guid, string dvObject, string mode)
        {
            var dragHandler = _browser.DragHandler as dvDragHandler;
            dtoObjectsBase dtoObject = dvObject.FromJson<dtoObjectsBase>();
            List<dtoObjectsBase> list = dragHandler.GetLastDragData(guid);
            // Exactly one dragged item is required, and its Extmetadata is taken as the full file
            // path; Guid.Parse throws FormatException when guid is malformed.
            if (list.Count == 1)
            {
                // The file record is built unmonitored with process id 0 and the Mail purpose
                // before being handed to the page.
                clsOpenFile openFile = new clsOpenFile()
                {
                    FileGuid = Guid.Parse(guid),
                    ObjectID = dtoObject.Objectid,
                    ObjectTypeID = dtoObject.Objecttype,
                    FullPathFileName = list[0].Extmetadata,
                    ProcFileName = null,
                    Purpose = DownloadPurpose.Mail,
                    State = FileState.NotMonitored,
                    Created = DateTime.Now,
                    ProcessId = 0
                };
                Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.newVersion({dtoObject.Objectid}, {openFile.ToJson()});");
            }
            else
            {
                // With zero or several dragged items, mode "checkin" shows the check-in error and
                // any other mode shows the new-version error.
                if (mode == "checkin")
                {
                    ShowMessage("desktop.message.CheckinError");
                }
                else
                {
                    ShowMessage("desktop.message.NewVersionError");
                }
            }
        }

        internal void NewVersion(clsOpenFile openFile)
        {
            string lostAndFound = null;
            // A file created before this connector started is marked "lostandfound": created at
            // 09:00 with a start at 10:00 gives that marker. Otherwise the null interpolates as an
            // empty string, and the script gets "".
            if (openFile.Created < _startedTimeStamp)
            {
                lostAndFound = "lostandfound";
            }
            string script = $"cyravik.logic.DesktopConnector.newVersion({openFile.ObjectID},{openFile.ToJson()},\"{lostAndFound}\");";
            Browser.GetMainFrame().ExecuteJavaScriptAsync(script);
        }

        internal void UnlockObject(clsOpenFile openFile)
        {
            // Asks the page to unlock the object by id and type id.
            string script = $"cyravik.logic.DesktopConnector.unlockDocument({openFile.ObjectID},{openFile.ObjectTypeID});";
            Browser.GetMainFrame().ExecuteJavaScriptAsync(script);
        }
        #endregion
        #region client plugin
        public void CallPlugin(string plugin, string objects, string data)
        {
            List<dtoObjectsBase> list = null;
            // A null or empty objects string passes a null list, not an empty one, to the plugin.
            if (string.IsNullOrEmpty(objects) == false)
            {
                list = objects.FromJson<List<dtoObjectsBase>>();
            }
            ClientPluginManager.RunPlugin(plugin, list, data);
        }

        public void CompleteWaitingTask(bool success, List<dvObjectProperty> values)
        {
            // A null value list is sent as the JavaScript null literal.
            string script = $"cyravik.logic.DesktopConnector.completeWaitingTask({(success ? "true" : "false")},{(values != null ? values.ToJson() : "null")});";
            Browser.GetMainFrame().ExecuteJavaScriptAsync(script);
        }
        public void OpenUrl(string url, string target)
        {
            // url and target are placed inside single-quoted JavaScript strings for window.open.
            string script = $"window.open('{url}','{target}');";
            Browser.GetMainFrame().ExecuteJavaScriptAsync(script);
        }
        #endregion
        #region client plugin js execute
        private bool PluginsLoaded()
        {
            bool res = false;
            string script = "cyravik.logic.DesktopConnector.pluginsLoaded!==undefined && cyravik.logic.DesktopConnector.pluginsLoaded===true;";
            var task = Browser.EvaluateScriptAsync(script, TimeSpan.FromSeconds(30), false);
            Task continuation = task.ContinueWith(t =>
            {
                if (!t.IsFaulted)
                {
                    var response = t.Result;

                    res = response.Success ? (bool)response.Result : false;
                }
            }, System.Threading.Tasks.TaskScheduler.Default);
            continuation.Wait();
            return res;

        }
        #endregion

        #region plugin specific methods
        #region service extension
        public void SetServiceExtensionUploadRoutes(string jsonUploadRoutes)
        {
            // Blank input keeps the routes from the previous call.
            if (string.IsNullOrWhiteSpace(jsonUploadRoutes) == false)
            {
                _serviceExtensionUploadRoutes = jsonUploadRoutes.FromJson<List<dtoServiceextensionuploadroute>>();
            }
        }

        internal List<dtoServiceextensionuploadroute> GetServiceExetensionUploadRoutes()
        {
            return _serviceExtensionUploadRoutes;
        }
        /// <summary>
        /// this is the service extension upload handler which is called after the browser uploaded the file.
        /// It passes the file and its upload route to the client plugin manager.
        /// </summary>
        public void ServiceextensionFileUploadFinished(string filename, string jsonRoute, bool error)
        {
            // Parsing the route and notifying the plugin manager both happen in a task, so the
            // page call returns immediately.
            Task t = Task.Factory.StartNew(() =>
            {
                dtoServiceextensionuploadroute route = jsonRoute.FromJson<dtoServiceextensionuploadroute>();
                _clientPluginManager.ServiceExtensionFileUploadFinished(filename, route, error);
            }
            );
        }
        #endregion
        #endregion
        #region common methods for clientplugins and clientwebplugins
        public void SetViewerWindow(bool show)
        {
            // Decides whether ShowViewer also shows the viewer in the separate window.
            _viewerManager.UseViewerWindow = show;
        }
        public void ViewerWindowClosed()
        {
            try
            {
                Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.viewerWindowClosed();");
            }
            catch (Exception)
            {
                //darf fehlschlagen wenn die webseite nicht geladen ist
            }
        }

        public void DvRunQueryDialogAnswered(string dvRunQueryFileNameToDelete)
        {
            // Hands the run-query file name to the run-query manager.
            _runQueryManager.DvRunQueryDialogAnswered(dvRunQueryFileNameToDelete);
        }
        public bool AttachmentSupported()
        {
            return CurrentMailClient.AddAttachmentSupported;
        }
        public void OpenBlob(string base64, string fileName)
        {
            // Convert.FromBase64String throws FormatException on invalid input. The file keeps its
            // base name and extension, so "report.pdf" becomes a unique name built from "report"
            // and ".pdf" in the temp folder, which Dispose clears.
            byte[] bytes = Convert.FromBase64String(base64);
            string filename = clsHelper.GetUniqueFileName(clsHelper.GetTempFolder(), Path.GetFileNameWithoutExtension(fileName), Path.GetExtension(fileName));
            File.WriteAllBytes(filename, bytes);
            // Uses the shared helper with the Temp purpose, unlike the inbox methods, which build
            // a new helper.
            this.CurrentOpenFileHelper.OpenFile(filename, DownloadPurpose.Temp);
        }

        public void OpenMail(string mailstring)
        {
            try
            {
                // Only strings starting with "mailto:", compared case-sensitively, are passed to
                // the shell; anything else, and any failure to start, is ignored without logging.
                if (mailstring.StartsWith("mailto:"))
                {
                    ProcessStartInfo psi = new ProcessStartInfo(mailstring)
                    {
                        UseShellExecute = true
                    };
                    Process p = new Process();
                    p.StartInfo = psi;
                    p.Start();
                }
            }
            catch (Exception)
            {
            }
        }
        public void OpenLink(string link)
        {
            try
            {
                // Only strings starting with "https:", compared case-sensitively, are opened
                // through the shell; anything else, and any start failure, is ignored.
                if (link.StartsWith("https:"))
                {
                    ProcessStartInfo psi = new ProcessStartInfo(link)
                    {
                        UseShellExecute = true
                    };
                    Process p = new Process();
                    p.StartInfo = psi;
                    p.Start();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region show message
        internal void ShowMessage(string messageId)
        {
            // The page resolves the message id to the text it shows.
            Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.showMessage('{messageId}');");
        }
        #endregion
        #region exitFullScreenmode
        internal void ExitFullScreenMode()
        {
            Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.DesktopConnector.exitFullScreenMode();");
        }
        #endregion
        #region color theme
        private void SetColorTheme()
        {
            // Reads the ColorTheme property, so _colorTheme must be assigned first, as the setter
            // does. The System.Drawing colors are copied channel by channel into WPF colors, along
            // with variants from ColorHelper.LightenColor at factors 0.4 and 0.2.
            System.Drawing.Color color = ColorTheme.Color1;
            System.Windows.Media.Color themeColor1 = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            color = ColorHelper.LightenColor(ColorTheme.Color1, 0.4f);
            System.Windows.Media.Color themeColor1Light40 = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            color = ColorHelper.LightenColor(ColorTheme.Color1, 0.2f);
            System.Windows.Media.Color themeColor1Light20 = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            color = ColorTheme.Color2;
            System.Windows.Media.Color themeColor2 = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            CurrentMainWindow.SetColorTheme(themeColor1, themeColor1Light40, themeColor1Light20, themeColor2);
        }
        public void SetColorTheme2(string primaryColor, string secondaryColor)
        {
            try
            {
                // Colors arrive without '#'. A string FromHtml cannot parse is logged, and the
                // theme is left unchanged. When the brand forbids custom colors the setter uses
                // brand colors, though this debug line still logs the requested ones.
                ColorTheme = new ColorTheme() { Color1 = System.Drawing.ColorTranslator.FromHtml("#" + primaryColor), Color2 = System.Drawing.ColorTranslator.FromHtml("#" + secondaryColor) };
                _log.Debug("Set color theme to primary color '" + primaryColor + "' and secondary color '" + secondaryColor + "'");
            }
            catch (Exception ex)
            {
                _log.Error("Error setting color theme to primary color '" + primaryColor + "' and secondary color '" + secondaryColor + "'. Details:", ex);
            }
        }
        #endregion
        #region scripting
        internal void RunScript(string script)
        {
        }
        #endregion


        public void SetUserSession(string jsonUserSession)
        {
            // Blank input keeps the previous session; the three registered-system setters below
            // follow the same rule.
            if (string.IsNullOrWhiteSpace(jsonUserSession) == false)
            {
                _userSession = jsonUserSession.FromJson<dtoUsersessions>();
            }
        }
        public void SetCurrentRegisteredSystem(string jsonRegisteredSystem)
        {
            if (string.IsNullOrWhiteSpace(jsonRegisteredSystem) == false)
            {
                _currentRegisteredSystem = jsonRegisteredSystem.FromJson<dtoRegisteredsystems>();
            }
        }
        public void SetRegisteredSystemList(string jsonRegisteredSystemList)
        {
            if (string.IsNullOrWhiteSpace(jsonRegisteredSystemList) == false)
            {
                _registeredSystemList = jsonRegisteredSystemList.FromJson<List<dtoRegisteredsystems>>();
            }
        }
        public void SetAvailableRegisteredSystemList(string jsonRegisteredSystemList)
        {
            if (string.IsNullOrWhiteSpace(jsonRegisteredSystemList) == false)
            {
                _availableRegisteredSystemList = jsonRegisteredSystemList.FromJson<List<dtoRegisteredsystems>>();
            }
        }
        public void Log(string message)
        {
            _log.Debug("CEF:" + message);
        }

        internal dtoUsersessions GetUserSession()
        {
            return _userSession;
        }

        internal bool ValidateScanTarget(dtoObjectsBase targetDtoObj)
        {
            bool res = false;
            // The page decides whether the object id is a valid scan target.
            string script = $"cyravik.logic.DesktopConnector.validateScanTarget({targetDtoObj.Objectid});";
            var task = Browser.EvaluateScriptAsync(script, TimeSpan.FromSeconds(30), false);
            // Waits for the script result inside Dispatcher.Invoke at ContextIdle, so the caller
            // blocks until the UI thread runs the wait and the evaluation, limited to 30 seconds,
            // completes. A faulted task or an unsuccessful response leaves the result false.
            _mainWindow.Dispatcher.Invoke(new Action(() =>
            {
                Task continuation = task.ContinueWith(t =>
                {
                    if (!t.IsFaulted)
                    {
                        var response = t.Result;

                        res = response.Success ? (bool)response.Result : false;
                    }
                }, System.Threading.Tasks.TaskScheduler.Default);
                continuation.Wait();
            }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            return res;
        }

        internal string GetSystemOpenFolder()
        {
            string res = null;
            // With a current system, files go into a subfolder named after its guid, such as the
            // open folder plus "\abc" for guid "abc"; otherwise the open folder itself is used.
            // The folder is created when missing.
            if (_currentRegisteredSystem != null)
            {
                res = System.IO.Path.Combine(clsHelper.GetOpenFolder(), _currentRegisteredSystem.Systemguid);
            }
            else
            {
                res = clsHelper.GetOpenFolder();
            }
            DirectoryInfo info = new DirectoryInfo(res);
            if (info.Exists == false)
            {
                info.Create();
            }
            return res;
        }


        internal void Shutdown()
        {
            // BeginInvoke returns at once; the window closes later on its own UI thread.
            this.CurrentMainWindow.Dispatcher.BeginInvoke(new Action(() =>
                      {
                          this.CurrentMainWindow.Close();
                      }));

        }

        public void Dispose()
        {
            //logout
            if (_isLoggedIn)
            {
                try
                {
                    // The page is asked to log out, and LogoutDone clears the flag. The wait is
                    // 200 ms plus at most 16 more polls of 200 ms, about 3.4 seconds in all,
                    // before disposal goes on regardless.
                    Browser.GetMainFrame().ExecuteJavaScriptAsync($"cyravik.logic.Core.logout(true,false);");
                    Thread.Sleep(200);
                    int count = 0;
                    while (_isLoggedIn && (count < 16))
                    {
                        Thread.Sleep(200);
                        count++;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Error shutting down client.", ex);
                }
            }

            // Each manager is disposed and then nulled, so a second Dispose call skips it; the
            // viewer null checks elsewhere rely on this.
            if (_runQueryManager != null)
            {
                _runQueryManager.Dispose();
                _runQueryManager = null;
            }

            if (_viewerManager != null)
            {
                _viewerManager.Dispose();
                _viewerManager = null;
            }

            if (_downloadManager != null)
            {
                _downloadManager.Dispose();
                _downloadManager = null;
            }


            if (_inboxManager != null)
            {
                _inboxManager.Dispose();
                _inboxManager = null;
            }

            if (_editManager != null)
            {
                _editManager.Dispose();
                _editManager = null;
            }

            if (_scanManager != null)
            {
                _scanManager.Dispose();
                _scanManager = null;
            }

            // Removes temporary files such as those written by OpenBlob.
            clsHelper.ClearTempFolder();
            CefSharpSettings.WcfEnabled = false;
            CefSharpSettings.WcfEnabled = false;
        }
    }

}
