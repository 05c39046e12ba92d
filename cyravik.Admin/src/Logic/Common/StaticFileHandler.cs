/*
 * Serves files from the directory of the running assembly for requests that start with a given URL
 * prefix. The part of the URL path after the prefix is resolved against that directory. The
 * request is answered only when the resolved file exists and stays inside the directory. The
 * content type comes from the file extension, and the file is copied into the response in chunks.
 * Any other request gets a 404, which is logged unless it asks for a .map file.
 */
using log4net;
using cyravik.AdminContract.Common;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace cyravik.Admin.Logic.Common
{
    [Route("staticfile")]
    public class StaticFileHandler : Service
    {
        /// <summary>
        /// Maps file extensions, including the dot, to MIME types; the comparer makes ".PNG" and
        /// ".png" hit the same entry.
        /// </summary>
        protected static readonly Dictionary<string, string> _extensionContentType;
        private static ILog _log;

        static StaticFileHandler()
        {

            _log = LogManager.GetLogger("cyravik.Server");

            _extensionContentType = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
            {
                { ".text", "text/plain" },
                { ".txt", "text/plain" },
                { ".js", "application/javascript" },
                { ".css", "text/css" },
                { ".html", "text/html" },
                { ".htm", "text/html" },
                { ".png", "image/png" },
                { ".ico", "image/x-icon" },
                { ".gif", "image/gif" },
                { ".bmp", "image/bmp" },
                { ".jpg", "image/jpeg" }
            };
        }

        /// <summary>
        /// Static file handler that handles GET requests by loading the files directly from the local filesystem.
        /// </summary>
        /// <param name="prefix">The URL prefix to specify the range of requests.</param>
        /// <param name="context">The request's <see cref="HttpListenerContext"/>.</param>
        public void ProcessStaticFileRequest(string prefix, HttpListenerContext context) {

            // Extract the file path from the url.
            var path = context.Request.Url.AbsolutePath.Substring(prefix.Length);

            // Get the physical file path:
            var executingDir = (new FileInfo(Assembly.GetExecutingAssembly().Location)).DirectoryName;
            // The trailing separator makes the later prefix test match whole directory names, so
            // with base "C:\app\" a file under "C:\app2\" does not pass.
            var baseDir = Path.GetFullPath(executingDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves "." and ".." segments before the check, so "../x.txt" becomes a
            // path next to the base directory and is refused.
            var file = new FileInfo(Path.GetFullPath(Path.Combine(executingDir, path)));
            // Uses an ordinal, case-insensitive test, so the same path in a different letter case
            // still counts as inside.
            var isInsideBaseDir = file.FullName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);

            if (isInsideBaseDir && file.Exists) {
                string contentType;
                // Unknown extensions, and files with no extension, are sent as text/plain.
                if (!_extensionContentType.TryGetValue(file.Extension, out contentType) || contentType == null) {
                    contentType = "text/plain";
                }

                context.Response.ContentType = contentType;
                // The length is set before any bytes are written, because HttpListener needs the
                // headers before the body starts.
                context.Response.ContentLength64 = file.Length;
                using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    // Copies the file in 64 KiB blocks, so large files are never loaded into
                    // memory whole.
                    var buffer = new byte[65536];
                    int bytesRead;
                    using (var writer = new BinaryWriter(context.Response.OutputStream)) {
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0) {
                            writer.Write(buffer, 0, bytesRead);
                        }
                        writer.Close();
                    }
                }
            }
            else {
                // Paths outside the base directory get the same 404 as missing files, so the two
                // cases cannot be told apart.
                context.Response.StatusCode = 404;
                context.Response.Close();
                // Requests for .map files that are not found are answered without a warning in the
                // log.
                if (file.Extension.ToLower() != ".map")
                {
                    _log.WarnFormat("Requested file not found: {0}", file.FullName);
                }
            }
        }
    }
}
