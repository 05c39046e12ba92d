/*
 * Sends files from the folder of the running assembly over an HttpListener response.
 * ProcessStaticFileRequest strips a URL prefix from the request path and resolves the rest against
 * that folder. It streams the file with a content type taken from a fixed extension table, falling
 * back to text/plain. Paths that do not exist or resolve outside the folder get 404.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;

using System.Linq;
using System.Security.Cryptography;
using System.Drawing.Imaging;



using cyravik.Contract.Common;
using cyravik.Contract.Operations.Documents;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;

using ServiceStack;

using log4net;
using ServiceStack.Text;

namespace cyravik.Services.Documents
{
    [ServiceStack.Route("staticfile")]
    public class StaticFileHandler : Service
    {
        /// <summary>
        /// Keys compare case-insensitively, so ".PNG" and ".png" map alike.
        /// </summary>
        protected static readonly Dictionary<string, string> _extensionContentType;

        private static ILog _log = LogManager.GetLogger("cyravik.Server");

        static StaticFileHandler()
        {
            _log = LogManager.GetLogger("cyravik.Server");

            _extensionContentType = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
            {
                {".text", "text/plain"},
                {".txt", "text/plain"},
                {".js", "application/javascript"},
                {".css", "text/css"},
                {".html", "text/html"},
                {".htm", "text/html"},
                {".png", "image/png"},
                {".ico", "image/x-icon"},
                {".gif", "image/gif"},
                {".bmp", "image/bmp"},
                {".jpg", "image/jpeg"}
            };
        }

        public void ProcessStaticFileRequest(string prefix, HttpListenerContext context)
        {
            //-- Get the filename by cutting off the prefix from the requested Url
            string filename = context.Request.Url.AbsolutePath.Substring(prefix.Length);
            // Example: prefix "/static/" and path "/static/img/a.png" leave "img/a.png", which is
            // combined with the assembly folder.
            string baseDirectory = Path.GetFullPath(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName);
            var fileInfo = new FileInfo(Path.Combine(baseDirectory, filename));

            string basePrefix = baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseDirectory
                : baseDirectory + Path.DirectorySeparatorChar;
            // The full name resolves any ".." parts, so "../x.txt" lands outside the folder and
            // fails this check. The appended separator keeps a sibling folder such as "bin2" from
            // matching a base "bin".
            bool isInsideBase = fileInfo.FullName.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase);


            //-- Check if requested file really exists
            if (isInsideBase && fileInfo.Exists)
            {
                //-- Try to determine content type. Use text/plain as fallback
                string contentType;
                if (!_extensionContentType.TryGetValue(fileInfo.Extension, out contentType) || contentType == null)
                {
                    contentType = "text/plain";
                }
                
                //-- Write header     
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = fileInfo.Length;


                using (var input = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var buffer = new byte[0x10000];
                    int length;

                    // Disposing the BinaryWriter also closes the response output stream, which
                    // ends the response after the 64 KB chunked copy.
                    using (var writer = new BinaryWriter(context.Response.OutputStream))
                    {
                        while ((length = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, length);
                        }
                    }
                }
            }
            else
            {
                // The response is closed here because no body is written on this branch.
                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                context.Response.Close();
                _log.WarnFormat("Requested file not found: {0}", fileInfo.FullName);
            }



        }

    }
}
