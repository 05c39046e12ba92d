using System;
using System.IO;
using System.Reflection;
using cyravik.Client.Mail;
using log4net;
using ServiceStack;

namespace cyravik.Client
{
    /// <summary>
    /// The client's settings, read from the JSON file "cyravik.Client.exe.dvsettings" beside the
    /// exe. The setup (035) writes the server connection into it (ServerUrl, ServerSystemAlias,
    /// SingleSignOn); the other values may be added by hand and otherwise keep their defaults.
    /// </summary>
    public class DvSettings
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client");
        private static DvSettings _currentClientSettings;

        /// <summary>The web client's address, e.g. https://srv:8443/cyravik/services/web.</summary>
        public string ServerUrl { get; set; }
        public string ServerSystemAlias { get; set; }
        public bool SingleSignOn { get; set; }
        /// <summary>Milliseconds between two looks at the open folder and at a checked-out file.</summary>
        public int OpenFilePollingInterval { get; set; } = 1000;
        /// <summary>Milliseconds between two looks at a file opened for viewing only.</summary>
        public int PreviewFilePollingInterval { get; set; } = 1000;
        public bool ForceSoftwareRendering { get; set; }
        /// <summary>Shows helper windows (the drag interceptor) instead of hiding them.</summary>
        public bool SafeMode { get; set; }
        public dvMailClientType MailClient { get; set; } = dvMailClientType.Auto;
        /// <summary>Extensions the web client shows in the browser itself, handed to it as given.</summary>
        public string UseBrowserForFileExtensions { get; set; } = "";
        public bool DisableClickprofiler { get; set; }

        /// <summary>The settings file: the exe's file name plus ".dvsettings", beside the exe.</summary>
        public static string SettingsFileName
        {
            get { return Assembly.GetExecutingAssembly().Location + ".dvsettings"; }
        }

        /// <summary>
        /// The settings of this client, read on first use; a missing or unreadable file gives the
        /// defaults.
        /// </summary>
        public static DvSettings CurrentClientSettings
        {
            get
            {
                if (_currentClientSettings == null)
                {
                    DvSettings settings = null;
                    try
                    {
                        if (File.Exists(SettingsFileName))
                            settings = File.ReadAllText(SettingsFileName).FromJson<DvSettings>();
                        else
                            _log.WarnFormat("Client settings file {0} not found.", SettingsFileName);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Could not read client settings file " + SettingsFileName, ex);
                    }
                    _currentClientSettings = settings ?? new DvSettings();
                }
                return _currentClientSettings;
            }
        }

        /// <summary>
        /// The server's base address: ServerUrl without a trailing "/services/web" or "/services".
        /// </summary>
        private static string GetServerBaseUrl()
        {
            string url = (CurrentClientSettings.ServerUrl ?? "").Trim().TrimEnd('/');
            if (url.EndsWith("/services/web", StringComparison.OrdinalIgnoreCase))
                url = url.Substring(0, url.Length - "/services/web".Length);
            else if (url.EndsWith("/services", StringComparison.OrdinalIgnoreCase))
                url = url.Substring(0, url.Length - "/services".Length);
            return url;
        }

        /// <summary>The web client the browser shows: {server}/services/web.</summary>
        public static string GetCompleteServerUrl()
        {
            return GetServerBaseUrl() + "/services/web";
        }

        /// <summary>The server's service endpoint (ServiceStack, file upload): {server}/services.</summary>
        public static string GetCompleteServiceUrl()
        {
            return GetServerBaseUrl() + "/services";
        }
    }
}
