using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using cyravik.AutoProfiler.Logic;
using cyravik.Contract.Configuration.AutoProfiler;
using Xunit;

namespace AutoProfiler.Tests
{
    public class UploadTests
    {
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// The import set goes to the server in two calls: the batch import request (JSON) and the
        /// zip to /fileupload?guid=…; after an HTTP 200 the local zip is deleted.
        /// </summary>
        [Fact]
        public void ImportSetIsZippedAndUploadedToTheServer()
        {
            // Port 0 lets the OS pick a free port; stopping the listener releases it for the
            // HttpListener below.
            int port = FreePort();
            var requests = new List<string>();
            string uploadedRequest = null;
            byte[] uploadBody = null;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                var server = new Thread(() =>
                {
                    try
                    {
                        // Exactly two requests are served, the batch import request and then the
                        // zip upload, so requests.Last() is the upload.
                        for (int i = 0; i < 2; i++)
                        {
                            HttpListenerContext ctx = listener.GetContext();
                            requests.Add(ctx.Request.Url.PathAndQuery);
                            var body = new MemoryStream();
                            ctx.Request.InputStream.CopyTo(body);
                            string answer = "";
                            // The upload gets an empty 200 response. Only the import request is
                            // answered with JSON.
                            if (ctx.Request.Url.AbsolutePath.EndsWith("/fileupload"))
                                uploadBody = body.ToArray();
                            else
                            {
                                uploadedRequest = Encoding.UTF8.GetString(body.ToArray());
                                // The UploadGuid returned here must come back as the guid query of
                                // the upload, which the first assertion checks.
                                answer = "{\"BatchImport\":{\"Batchimportguid\":\"" + Guid.NewGuid() + "\"},\"UploadGuid\":\"u-42\"}";
                                ctx.Response.ContentType = "application/json";
                            }
                            byte[] bytes = Encoding.UTF8.GetBytes(answer);
                            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            ctx.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true };
                server.Start();

                using (var host = new AutoProfilerHost())
                {
                    // Set before RunCycle so both calls go to the local listener.
                    StaticConfiguration.CurrentBaseSettings.ServerUrl = $"http://127.0.0.1:{port}";
                    File.WriteAllText(Path.Combine(host.Folder("in"), "INV_4711_2024.pdf"), "%PDF-1.4 test");
                    var ap = host.Profile("upload", @"^INV_(?<INVOICENO>\d+)_(?<YEAR>\d{4})\.pdf$",
                        "<object type=\"Invoice\" InvoiceNo=\"@@INVOICENO@@\" doc.filename=\"@@Filename@@\" />");
                    ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;
                    ap.Simulation = false;

                    host.RunCycle(ap);
                    // Bounds the wait to 10 s if fewer than two requests arrive.
                    server.Join(10000);

                    Assert.Equal("/fileupload?guid=u-42", requests.Last());
                    Assert.Contains("\"ImportName\":\"upload\"", uploadedRequest);
                    Assert.Contains("\"StartImportAfterUpload\":true", uploadedRequest);

                    // The multipart body carries the zip: target/ holds the .dvImport and the document.
                    int start = IndexOf(uploadBody, new byte[] { 0x50, 0x4B, 0x03, 0x04 });
                    using (var zip = new ZipArchive(new MemoryStream(uploadBody, start, uploadBody.Length - start), ZipArchiveMode.Read))
                    {
                        // Entry names are normalised to forward slashes so the checks hold
                        // whichever separator the zip was written with.
                        var names = zip.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                        Assert.Contains("target/INV_4711_2024.dvImport", names);
                        Assert.Contains("target/INV_4711_2024.pdf", names);
                    }
                    // An empty out folder shows the local zip was deleted after the 200.
                    Assert.Empty(Directory.GetFiles(Path.Combine(host.Root, "out"), "*.zip"));
                }
                listener.Stop();
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern)
        {
            // Returns the first offset where the whole pattern matches, or -1.
            for (int i = 0; i <= data.Length - pattern.Length; i++)
                if (!pattern.Where((b, j) => data[i + j] != b).Any())
                    return i;
            return -1;
        }
    }
}
