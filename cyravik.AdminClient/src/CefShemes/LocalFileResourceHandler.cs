/*
 * CEF resource handler that answers a request with a disk file named in the URL's file query
 * parameter. ProcessRequestAsync returns at once and a background task fills the inherited
 * response fields, then calls Continue so CEF reads them.
 */
using CefSharp;
using System;
using System.Threading.Tasks;
using System.Web;
using System.IO;

namespace cyravik.AdminClient.CefShemes
{
    public class LocalFileResourceHandler : ResourceHandler
    {
        public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            Task.Run( () =>
            {
                using (callback)
                {
                    // The 'host' portion is entirely ignored by this scheme handler.
                    var uri = new Uri( request.Url );
                    // A missing file parameter yields null, for which File.Exists returns false,
                    // so the response becomes a 404.
                    var fileName = HttpUtility.ParseQueryString( uri.Query ).Get( "file" );

                    if ( File.Exists(fileName))
                    {
                        byte[] fileBytes = File.ReadAllBytes(fileName);

                        Stream stream = new MemoryStream(fileBytes);

                        // Extension matching is case-sensitive: page.html gets text/html, but
                        // PAGE.HTML falls to application/octet-stream.
                        switch(Path.GetExtension(fileName))
                        {
                            case ".html":
                                MimeType = "text/html";
                                break;
                            case ".js":
                                MimeType = "text/javascript";
                                break;
                            case ".png":
                                MimeType = "image/png";
                                break;
                            case ".appcache":
                            case ".manifest":
                                MimeType = "text/cache-manifest";
                                break;
                            default:
                                MimeType = "application/octet-stream";
                                break;
                        }

                        Stream = stream;
                        ResponseLength = stream.Length;
                        StatusCode = 200;
                    }
                    else
                    {
                        StatusCode = 404;
                    }

                    // Runs on both the 200 and 404 paths; if reading the file throws, this is
                    // skipped, though the using block still disposes the callback.
                    callback.Continue();

                }
            } );

            // Tells CEF the response will be signalled later through callback.Continue.
            return CefReturnValue.ContinueAsync;
        }
    }
}
