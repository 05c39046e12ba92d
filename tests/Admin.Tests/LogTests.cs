using System;
using System.IO;
using System.Net;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.AdminContract.Operations.InstalledProducts;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class LogTests
    {
        private readonly AdminHost _host;

        public LogTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void LogsAreListedAndOneIsRead()
        {
            var product = BusinessInstalledProducts.AdminProduct;
            var logFolder = Path.Combine(product.CurrentConfiguration.LogBaseDirectory, product.FolderName);
            Directory.CreateDirectory(logFolder);
            File.WriteAllLines(Path.Combine(logFolder, "cyravik.Admin.exe.log"), new[]
            {
                "2026-12-13 10:00:00 | INFO | admin started",
                "2026-12-13 10:00:01 | ERROR | database <unreachable>",
                "2026-12-13 10:00:02 | INFO | admin stopped"
            });

            var session = _host.Login();
            using (var client = _host.Client())
            {
                var logs = client.Send<GetLogsResponse>(new GetLogs { ProductFolderName = product.FolderName, SessionGuid = session }).Logs;
                Assert.Contains(logs, l => l.LogName == "cyravik.Admin.exe" && l.LogFile == "cyravik.Admin.exe.log");
            }

            // The web UI reads a log by GET; its session goes in the Sessionguid cookie, never in the query string.
            using (var web = new WebClient())
            {
                web.Headers.Add(HttpRequestHeader.Cookie, "Sessionguid=" + session);
                var html = web.DownloadString(string.Format("{0}/getlog?ProductFolderName={1}&LogName=cyravik.Admin.exe", _host.BaseUrl, product.FolderName));
                Assert.Contains("<code class=\"\" style=\"color:red;\">2026-12-13 10:00:01 | ERROR | database &lt;unreachable&gt;</code>", html);
                Assert.Contains("<fileinfo linecount=\"2\"", html);
            }
        }
    }
}
