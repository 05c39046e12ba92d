/*
 * Exercises the running test server over plain HTTP and the ServiceStack client. The info route
 * and the authentication-module list answer without a session, and a secured service call without
 * one is refused with 401. A raw handler that throws is answered with a 500. That last test
 * changes the app host's shared raw-handler table and removes its entry in a finally block, so
 * later tests in the collection do not see it.
 */
using System;
using System.Linq;
using System.Net;
using cyravik.Contract.Operations.AuthenticationModule;
using cyravik.Contract.Operations.Browsing;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    /// <summary>The real host behind the licence check: open routes answer, secured ones want a session.</summary>
    [Collection("server")]
    public class HostTests
    {
        private readonly ServerHost _host;

        public HostTests(ServerHost host)
        {
            _host = host;
        }

        [Fact]
        public void InfoAndTheLoginModulesAnswerWithoutASession()
        {
            using (var web = new WebClient())
            {
                // Asks for JSON so the ProductName key shows up in the body as text.
                web.Headers[HttpRequestHeader.Accept] = "application/json";
                Assert.Contains("ProductName", web.DownloadString(_host.BaseUrl + "/info"));
            }
            using (var client = _host.Client())
            {
                var modules = client.Send<GetAuthenticationModulesResponse>(new GetAuthenticationModules { RegisteredSystem = 1 });
                Assert.Contains(modules.ResultList, m => m.Authenticationmoduleclass == "cyravik.AuthenticationModule.Standard");
            }
        }

        [Fact]
        public void SecuredRouteWithoutASessionIsRefused()
        {
            using (var client = _host.Client())
            {
                // The ServiceStack client turns the error answer into a WebServiceException, whose
                // StatusCode carries the HTTP code.
                var ex = Assert.Throws<WebServiceException>(() => client.Send<GetTreeResponse>(new GetTree { Root = 1 }));
                Assert.Equal(401, ex.StatusCode);
            }
        }

        /// <summary>A request that fails outside a service, before anything set its status, is answered as a server error.</summary>
        [Fact]
        public void RequestFailingOutsideAServiceGetsAServerError()
        {
            // Registered on the live app host, so the exception is thrown outside any service,
            // before anything sets a status.
            HostContext.AppHost.RawHandlers["/failing"] = (req, res) => throw new InvalidOperationException("failed");
            try
            {
                // WebRequest throws a WebException for a 5xx answer, and its Response still
                // carries the status code read below.
                var ex = Assert.Throws<WebException>(() => WebRequest.Create(_host.BaseUrl + "/failing").GetResponse().Dispose());
                Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)ex.Response).StatusCode);
            }
            finally
            {
                HostContext.AppHost.RawHandlers.Remove("/failing");
            }
        }
    }
}
