using System;
using System.Net;
using System.Threading.Tasks;

namespace cyravik.Client.Setup.UI
{
    /// <summary>
    /// Raised when a check of a server address begins; ServerUrl is the address being checked.
    /// </summary>
    public class ConnectionCheckStartedEventArgs : EventArgs
    {
        public string ServerUrl { get; set; }
    }

    /// <summary>
    /// Raised when a check has ended; Connected tells whether the server answered.
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public string ServerUrl { get; set; }
        public bool Connected { get; set; }
    }

    /// <summary>
    /// Checks whether the cyravik server answers at the address the user entered. The web client's
    /// address "{scheme}://{host}:{port}/{alias}/services/web" answers a HEAD request with 200
    /// when the server runs (Web_TestConnection); any other answer or no answer counts as not connected.
    /// </summary>
    public class dvConnectionChecker
    {
        private const string WebPath = "services/web";
        private const int TimeoutInMs = 5000;

        public event EventHandler<ConnectionCheckStartedEventArgs> ConnectionCheckStarted;
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Builds the web client address from what was entered. The host may carry a scheme, a
        /// port and the alias path ("srv/cyravik", "https://srv:8443/cyravik/services/web"); the
        /// scheme and port always come from ssl and port. An alias given replaces the host's path.
        /// </summary>
        public string guessUrl(string host, string alias, bool ssl, int port)
        {
            string rest = (host ?? String.Empty).Trim();
            int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd >= 0)
                rest = rest.Substring(schemeEnd + 3);

            string hostName = rest;
            string path = String.Empty;
            int slash = rest.IndexOf('/');
            if (slash >= 0)
            {
                hostName = rest.Substring(0, slash);
                path = rest.Substring(slash + 1);
            }
            int colon = hostName.IndexOf(':');
            if (colon >= 0)
                hostName = hostName.Substring(0, colon);

            if (alias != null)
                path = alias;
            path = path.Trim('/');
            if (path.EndsWith(WebPath, StringComparison.OrdinalIgnoreCase))
                path = path.Substring(0, path.Length - WebPath.Length).TrimEnd('/');

            UriBuilder builder = new UriBuilder(ssl ? "https" : "http", hostName, port);
            builder.Path = path.Length > 0 ? path + "/" + WebPath : WebPath;
            return builder.Uri.ToString();
        }

        /// <summary>
        /// Starts a check in the background. ConnectionCheckStarted is raised at once, on the
        /// caller's thread; ConnectionStateChanged follows from a worker thread.
        /// </summary>
        public void CheckUrl(string host, bool ssl, int port)
        {
            if (String.IsNullOrWhiteSpace(host))
                return;

            string url = guessUrl(host, null, ssl, port);
            ConnectionCheckStarted?.Invoke(this, new ConnectionCheckStartedEventArgs { ServerUrl = url });

            Task.Run(() =>
            {
                bool connected = IsReachable(url);
                ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs { ServerUrl = url, Connected = connected });
            });
        }

        private static bool IsReachable(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                request.Timeout = TimeoutInMs;
                request.AllowAutoRedirect = false;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException)
            {
                return false;
            }
            catch (UriFormatException)
            {
                return false;
            }
        }
    }
}
