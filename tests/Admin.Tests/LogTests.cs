using System;
using System.IO;
using System.Net;
using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.AdminContract.Operations.InstalledProducts;
using Xunit;

namespace Admin.Tests
{
    /// <summary>
    /// Tests in the "admin" collection share one AdminHost, and xUnit never runs them in parallel.
    /// The log files, settings and logins they change are therefore seen by the tests that follow.
    /// </summary>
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
            // The viewer looks for a product's logs in a folder named after the product, under the
            // configured log base directory.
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
                // A log is named by its file name without the ".log" extension.
                Assert.Contains(logs, l => l.LogName == "cyravik.Admin.exe" && l.LogFile == "cyravik.Admin.exe.log");
            }

            // The web UI reads a log by GET; its session goes in the Sessionguid cookie, never in the query string.
            using (var web = new WebClient())
            {
                web.Headers.Add(HttpRequestHeader.Cookie, "Sessionguid=" + session);
                var html = web.DownloadString(string.Format("{0}/getlog?ProductFolderName={1}&LogName=cyravik.Admin.exe", _host.BaseUrl, product.FolderName));
                // An ERROR line is drawn red. The text of each line is HTML-encoded, so
                // "<unreachable>" arrives as "&lt;unreachable&gt;".
                Assert.Contains("<code class=\"\" style=\"color:red;\">2026-12-13 10:00:01 | ERROR | database &lt;unreachable&gt;</code>", html);
                // Three lines are written and two are counted, because the last line is replaced
                // by this file information.
                Assert.Contains("<fileinfo linecount=\"2\"", html);
            }
        }

        /// <summary>
        /// A log written through the log4net configuration the admin writes for a product (here its
        /// own, on a changed log level) shows its levels in the viewer: a WARN filter keeps the warning only.
        /// </summary>
        [Fact]
        public void LogOfTheWrittenConfigurationIsFilteredByLevel()
        {
            var product = BusinessInstalledProducts.AdminProduct;
            // Setting the configuration rewrites both the .log4net file and the settings file, so
            // both are saved here and put back afterwards.
            var files = new[] { product.FullExePathName + ".log4net", product.ConfigurationFilename };
            // Saved as raw bytes, so the restore puts back exactly what was there.
            var shipped = Array.ConvertAll(files, File.ReadAllBytes);
            var session = _host.Login();
            // The run id marks this run's lines, since the log file may already hold lines of
            // earlier runs.
            var run = Guid.NewGuid().ToString("N");
            try
            {
                using (var client = _host.Client())
                {
                    var stored = client.Send<GetProductConfigurationResponse>(new GetProductConfiguration { FolderName = product.FolderName, SessionGuid = session }).StoredConfiguration;
                    // With DEBUG the INFO lines are written too, so only the viewer's WARN filter
                    // can keep "started" out of the page.
                    stored.LogLevel = "DEBUG";
                    client.Send<SetProductConfigurationResponse>(new SetProductConfiguration { FolderName = product.FolderName, NewProductConfiguration = stored, SessionGuid = session });
                }
                // The repository gets a unique name of its own, so loading the written file
                // configures only this logger and leaves the default repository untouched.
                var repository = log4net.LogManager.CreateRepository(Guid.NewGuid().ToString());
                log4net.Config.XmlConfigurator.Configure(repository, new FileInfo(files[0]));
                var log = log4net.LogManager.GetLogger(repository.Name, "cyravik.Admin");
                log.Info(run + " started");
                log.Warn(run + " disk almost full");
                // The viewer shows file information in place of the last line.
                log.Info(run + " stopped");
                // Shutdown closes the appenders. That flushes the lines to the file and releases
                // it before the configuration files are restored and the log is read.
                repository.Shutdown();
            }
            finally
            {
                // The files are restored even when a call or log write fails, so later tests in
                // the collection see the shipped configuration.
                for (int i = 0; i < files.Length; i++)
                    File.WriteAllBytes(files[i], shipped[i]);
            }

            using (var web = new WebClient())
            {
                web.Headers.Add(HttpRequestHeader.Cookie, "Sessionguid=" + session);
                var html = web.DownloadString(string.Format("{0}/getlog?ProductFolderName={1}&LogName=cyravik.Admin.exe&LogLevelFilter=WARN", _host.BaseUrl, product.FolderName));
                // The written layout puts the logger name and " - " before the message.
                Assert.Contains("| WARN | cyravik.Admin - " + run + " disk almost full", html);
                Assert.DoesNotContain(run + " started", html);
            }
        }

        /// <summary>The log check replaces an old log configuration of a product; the file it wrote is kept by the next check.</summary>
        [Fact]
        public void WrittenLogConfigurationIsNotRewrittenByTheNextCheck()
        {
            var file = BusinessInstalledProducts.AdminProduct.FullExePathName + ".log4net";
            var shipped = File.ReadAllBytes(file);
            try
            {
                File.WriteAllText(file, "<log4net />");
                ProductCheckerBackgroundTask.SyncProducts();
                // The check found the empty configuration and wrote its own, which logs through a
                // rolling file appender.
                Assert.Contains("RollingFile", File.ReadAllText(file));

                // Any time in the past works, since a rewrite by the next check would move the
                // write time to now.
                var written = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                File.SetLastWriteTimeUtc(file, written);
                ProductCheckerBackgroundTask.SyncProducts();
                Assert.Equal(written, File.GetLastWriteTimeUtc(file));
            }
            finally
            {
                File.WriteAllBytes(file, shipped);
            }
        }

        /// <summary>Chrome downloads a log whose name holds a space under that name.</summary>
        [Fact]
        public void LogNamedWithASpaceIsDownloadedUnderItsName()
        {
            var product = BusinessInstalledProducts.AdminProduct;
            var logFolder = Path.Combine(product.CurrentConfiguration.LogBaseDirectory, product.FolderName);
            Directory.CreateDirectory(logFolder);
            // The space in the file name is what the download header has to carry.
            File.WriteAllLines(Path.Combine(logFolder, "cyravik.Admin.exe old.log"), new[] { "2026-12-13 10:00:00 | INFO | admin started" });

            var session = _host.Login();
            using (var web = new WebClient())
            {
                web.Headers.Add(HttpRequestHeader.Cookie, "Sessionguid=" + session);
                // The server picks how to encode the file name in Content-disposition by the user
                // agent, and this one is a browser's.
                web.Headers.Add(HttpRequestHeader.UserAgent, "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0.0.0 Safari/537.36");
                web.DownloadString(string.Format("{0}/getlog?ProductFolderName={1}&LogName=cyravik.Admin.exe%20old", _host.BaseUrl, product.FolderName));
                // The space arrives percent-encoded as %20.
                Assert.EndsWith("filename=cyravik.Admin.exe%20old.log", web.ResponseHeaders["Content-disposition"]);
            }
        }

        /// <summary>A log line holding braces (here a JSON payload) is shown as written.</summary>
        [Fact]
        public void LogLineWithBracesIsShown()
        {
            var product = BusinessInstalledProducts.AdminProduct;
            var logFolder = Path.Combine(product.CurrentConfiguration.LogBaseDirectory, product.FolderName);
            Directory.CreateDirectory(logFolder);
            File.WriteAllLines(Path.Combine(logFolder, "cyravik.Admin.exe.payload.log"), new[]
            {
                "2026-12-13 10:00:00 | INFO | request {\"id\":1}",
                "2026-12-13 10:00:01 | INFO | admin stopped"
            });

            var session = _host.Login();
            using (var web = new WebClient())
            {
                web.Headers.Add(HttpRequestHeader.Cookie, "Sessionguid=" + session);
                var html = web.DownloadString(string.Format("{0}/getlog?ProductFolderName={1}&LogName=cyravik.Admin.exe.payload", _host.BaseUrl, product.FolderName));
                // The braces stay as written, and only the quotes are HTML-encoded.
                Assert.Contains("| INFO | request {&quot;id&quot;:1}</code>", html);
            }
        }
    }
}
