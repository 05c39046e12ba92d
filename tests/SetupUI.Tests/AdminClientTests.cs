using System;
using System.IO;
using System.Threading;
using CefSharp;
using cyravik.AdminClient.CefShemes;
using Xunit;

namespace SetupUI.Tests
{
    public class AdminClientTests
    {
        private class Request : IRequest
        {
            public string Url { get; set; }
        }

        /// <summary>
        /// Continue sets the event, so the test can wait for the handler's asynchronous completion.
        /// </summary>
        private class Callback : ICallback
        {
            public readonly ManualResetEventSlim Continued = new ManualResetEventSlim();
            public void Continue() { Continued.Set(); }
            public void Dispose() { }
        }

        [Fact]
        public void LocalFileRequest_AnswersWithTheFile()
        {
            // A unique name avoids clashes between runs. The .png extension is what makes
            // image/png the expected mime type.
            string file = Path.Combine(Path.GetTempPath(), "adminclient-" + Guid.NewGuid().ToString("N") + ".png");
            byte[] content = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            File.WriteAllBytes(file, content);
            try
            {
                // The path is escaped because it contains slashes, so the handler has to unescape
                // the query value to find the file.
                var request = new Request { Url = "http://localhost:36280/admin/services/getlocalfile?file=" + Uri.EscapeDataString(file) };
                var handler = (LocalFileResourceHandler)new LocalFileResourceRequestHandler(null).GetResourceHandler(null, null, null, request);
                var callback = new Callback();

                // ContinueAsync means the response is not ready yet. Status, mime type and stream
                // are read only after Continue has signalled.
                Assert.Equal(CefReturnValue.ContinueAsync, handler.ProcessRequestAsync(request, callback));
                Assert.True(callback.Continued.Wait(10000));
                Assert.Equal(200, handler.StatusCode);
                Assert.Equal("image/png", handler.MimeType);
                Assert.Equal(content.Length, handler.ResponseLength);
                Assert.Equal(content, ((MemoryStream)handler.Stream).ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LocalFileRequest_MissingFile_Answers404()
        {
            // A random name under a folder that does not exist means no file can be there.
            var request = new Request { Url = "http://localhost:36280/admin/services/getlocalfile?file=" + Uri.EscapeDataString("/nonexistent/" + Guid.NewGuid()) };
            var handler = (LocalFileResourceHandler)new LocalFileResourceRequestHandler(null).GetResourceHandler(null, null, null, request);
            var callback = new Callback();
            handler.ProcessRequestAsync(request, callback);
            Assert.True(callback.Continued.Wait(10000));
            Assert.Equal(404, handler.StatusCode);
        }
    }
}
