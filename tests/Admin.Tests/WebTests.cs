/*
 * Tests the admin's web layer against the AdminHost shared by the "admin" collection. The first
 * test asks for the login page as HTML and checks its branding, service URL prefix and assembly
 * version. The second adds a raw handler that throws and checks that the service answers with
 * status 500.
 */
using System;
using System.IO;
using System.Net;
using cyravik.Admin;
using cyravik.Admin.Branding;
using ServiceStack;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class WebTests
    {
        private readonly AdminHost _host;

        public WebTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void BrowserGetsTheLoginPageFromItsView()
        {
            var request = (HttpWebRequest)WebRequest.Create(_host.BaseUrl + "/web");
            // Asking for text/html is what makes the response an HTML page, which the content-type
            // assertion then checks.
            request.Accept = "text/html";
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string page = reader.ReadToEnd();
                Assert.StartsWith("text/html", response.ContentType);
                // The product name is expected HTML-encoded, so a brand name containing & or <
                // still matches the page.
                Assert.Contains("<h1>" + WebUtility.HtmlEncode(AdminBrandManager.GlobalProfile.ProductName) + "</h1>", page);
                Assert.Contains("data-url-prefix=\"/admin/services\"", page);
                Assert.Contains("Version " + typeof(Program).Assembly.GetName().Version, page);
            }
        }

        /// <summary>A request that fails outside a service, before anything set its status, is answered as a server error.</summary>
        [Fact]
        public void RequestFailingOutsideAServiceGetsAServerError()
        {
            // The handler goes onto the running host that the whole collection shares, so the
            // finally block removes it again for later tests.
            HostContext.AppHost.RawHandlers["/failing"] = (req, res) => throw new InvalidOperationException("failed");
            try
            {
                // With a 500 status, GetResponse throws a WebException, and the status is read
                // from the response carried by that exception.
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
