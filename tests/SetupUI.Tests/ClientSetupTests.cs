using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using cyravik.Client.Setup.UI;
using ServiceStack;
using ServiceStack.Text;
using Xunit;

namespace SetupUI.Tests
{
    public class ClientSetupTests
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port. After Stop nothing listens on it, although another
        /// process could take it before the check runs.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Both handlers are attached before CheckUrl, so events raised during the call are not
        /// missed. A check that never reports fails after 15 seconds.
        /// </summary>
        private static ConnectionStateChangedEventArgs Check(dvConnectionChecker checker, string host, int port, out string startedUrl)
        {
            ConnectionStateChangedEventArgs result = null;
            string started = null;
            var done = new ManualResetEventSlim();
            checker.ConnectionCheckStarted += (s, e) => started = e.ServerUrl;
            checker.ConnectionStateChanged += (s, e) => { result = e; done.Set(); };
            checker.CheckUrl(host, false, port);
            Assert.True(done.Wait(15000), "the check did not end");
            startedUrl = started;
            return result;
        }

        [Fact]
        public void ConnectionCheck_NothingListens_NotConnected()
        {
            int port = FreePort();
            // The host text carries the path, and the port is passed on its own.
            var result = Check(new dvConnectionChecker(), "127.0.0.1/cyravik", port, out _);
            Assert.False(result.Connected);
        }

        [Fact]
        public void ConnectionCheck_StoredServerUrlAsHost_ChecksTheSameAddress()
        {
            // An update reads the saved URL back into the host field; the check must not build a new address from it.
            var checker = new dvConnectionChecker();
            Assert.Equal("https://srv.example:8443/cyravik/services/web", checker.guessUrl("https://srv.example:8443/cyravik/services/web", null, true, 8443));
            Assert.Equal("http://srv.example/services/web", checker.guessUrl("srv.example", null, false, 80));
        }

        [Fact]
        public void SettingsHelper_WritesConnectionIntoClientSettings_KeepsOtherValues()
        {
            string dir = Path.Combine(Path.GetTempPath(), "setupui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "cyravik.Client.exe.dvsettings");
            // OpenFilePollingInterval is a key the helper does not write; the test checks that it
            // is carried over unchanged.
            File.WriteAllText(file, "{\"ServerUrl\":\"http://old/cyravik/services/web\",\"OpenFilePollingInterval\":5000}");
            try
            {
                // The helper's file step (ClientBA itself needs WPF, which Mono lacks).
                DvSettingsHelper.WriteSettings(dir, "https://srv.example/cyravik/services/web", "MAIN", true);

                var written = JsonObject.Parse(File.ReadAllText(file));
                Assert.Equal("https://srv.example/cyravik/services/web", written["ServerUrl"]);
                Assert.Equal("MAIN", written["ServerSystemAlias"]);
                Assert.True(written.Get<bool>("SingleSignOn"));
                Assert.Equal(5000, written.Get<int>("OpenFilePollingInterval"));

                // The next setup run (update/repair) reads the saved connection back.
                var next = DvSettingsHelper.ReadSettings(dir);
                Assert.Equal("https://srv.example/cyravik/services/web", next.Get("ServerUrl"));
                Assert.True(next.Get<bool>("SingleSignOn"));
            }
            finally
            {
                // The recursive delete removes the settings file together with the folder.
                Directory.Delete(dir, true);
            }
        }
    }
}
