/*
 * Checks that the client setup's connection checker reaches the shared test server when given its
 * host, the "/cyravik" path and its port. The test waits on the checker's state-changed event
 * instead of assuming the check is over when CheckUrl returns. It then compares the URL reported
 * when the check started with the one reported when it finished.
 */
using System;
using System.Threading;
using cyravik.Client.Setup.UI;
using Xunit;

namespace Server.Tests
{
    /// <summary>035's connection check of the client setup against the real server host.</summary>
    [Collection("server")]
    public class ClientSetupConnectionTests
    {
        private readonly ServerHost _host;

        /// <summary>
        /// xUnit injects the fixture of the "server" collection, so this test talks to the same
        /// running host as the other server tests.
        /// </summary>
        public ClientSetupConnectionTests(ServerHost host)
        {
            _host = host;
        }

        [Fact]
        public void ConnectionCheck_ServerAnswers_Connected()
        {
            // The server test host's address, entered as host "localhost/cyravik" and its port.
            var server = new Uri(_host.BaseUrl);
            var checker = new dvConnectionChecker();
            ConnectionStateChangedEventArgs result = null;
            string startedUrl = null;
            // Set by the state-changed handler; the test blocks on it, for up to 15 seconds,
            // before reading result.
            var done = new ManualResetEventSlim();
            checker.ConnectionCheckStarted += (s, e) => startedUrl = e.ServerUrl;
            checker.ConnectionStateChanged += (s, e) => { result = e; done.Set(); };
            checker.CheckUrl(server.Host + "/cyravik", false, server.Port);

            Assert.True(done.Wait(15000), "the check did not end");
            Assert.True(result.Connected);
            // The expected URL is the host's base URL with "/web" appended, so host, path and port
            // must survive CheckUrl unchanged.
            Assert.Equal(_host.BaseUrl + "/web", startedUrl);
            Assert.Equal(startedUrl, result.ServerUrl);
        }
    }
}
