using System.IO;
using System.Net;
using cyravik.Admin;
using cyravik.Admin.Branding;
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
            // Asking for text/html gets the rendered login view.
            request.Accept = "text/html";
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string page = reader.ReadToEnd();
                Assert.StartsWith("text/html", response.ContentType);
                // The product name is HTML-encoded in the heading.
                Assert.Contains("<h1>" + WebUtility.HtmlEncode(AdminBrandManager.GlobalProfile.ProductName) + "</h1>", page);
                Assert.Contains("data-url-prefix=\"/admin/services\"", page);
                // The version shown is the admin assembly's.
                Assert.Contains("Version " + typeof(Program).Assembly.GetName().Version, page);
            }
        }
    }
}
