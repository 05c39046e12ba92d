/*
 * Writes download headers for operations that return file content. It reads the
 * HttpResponseHeaderDetails that the operation stored in req.Items under
 * "HTTPRESPONSEHEADER_DETAILS". It sets content type, length, Content-Disposition and status 200
 * directly on the underlying HttpListenerResponse. The filter only acts when the host is
 * HttpListener-based and the details item is present; otherwise it logs a warning and leaves the
 * response unchanged.
 */
using cyravik.AdminContract.Operations.Common;
using log4net;
using ServiceStack.Web;
using System;
using System.Web;

namespace cyravik.Admin.RequestFilters
{
    class SetDownloadHeadersAttribute : Attribute, IHasResponseFilter
    {
        private ILog _log = LogManager.GetLogger("cyravik.Admin");

        public IResponseFilterBase Copy()
        {
            return (IResponseFilterBase)this.MemberwiseClone();
        }

        public int Priority
        {
            get { return 0; }
        }

        void IHasResponseFilter.ResponseFilter(IRequest req, IResponse res, object response)
        {
            if (!req.Items.ContainsKey("HTTPRESPONSEHEADER_DETAILS"))
            {
                _log.WarnFormat("No download header information found for operation {0}", req.OperationName);
            }
            else
            {
                HttpResponseHeaderDetails responseDetails = (req.Items["HTTPRESPONSEHEADER_DETAILS"] as HttpResponseHeaderDetails);
                System.Net.HttpListenerResponse response2 = res.OriginalResponse as System.Net.HttpListenerResponse;
                if (response2 == null)
                {
                    _log.WarnFormat("Response is not of type HttpListenerResponse for operation {0}", req.OperationName);
                }
                else
                {
                    // set the response headers describing the content to the client
                    response2.SendChunked = false;
                    // Chunking is turned off first so that the explicit length is sent; a length
                    // of 0 is then treated as unknown and switches chunking back on.
                    response2.ContentType = responseDetails.ContentType;
                    response2.ContentLength64 = responseDetails.ContentLength64;
                    if (response2.ContentLength64 == 0)
                        response2.SendChunked = true;

                    string contentDisposition = null;
                    if (responseDetails.DownloadAsAttachment)
                    {
                        contentDisposition = "attachment";
                    }
                    else
                    {
                        contentDisposition = "inline";
                    }

                    string filename = responseDetails.FileName;
                    //Encode Filename for Chrome, so special characters like öäü aren't messed up
                    if (!String.IsNullOrEmpty(req.UserAgent) && req.UserAgent.IndexOf("Chrome/", StringComparison.CurrentCultureIgnoreCase) > 0)
                    {
                        // UrlEncode turns spaces into '+', so they are written as "%20" to keep a
                        // name like "a b.pdf" intact.
                        filename = HttpUtility.UrlEncode(responseDetails.FileName).Replace("+", "%20");
                    }
                    // Produces, for example, "attachment; filename=report.pdf"; the name is
                    // inserted without quotes, and it is URL-encoded only for Chrome, where "a
                    // ä.pdf" becomes "a%20%c3%a4.pdf".
                    response2.Headers["Content-disposition"] = string.Format("{0}; filename={1}",
                            contentDisposition, filename);

                    // set the status code to 200 (OK)
                    response2.StatusCode = 200;
                }
            }
        }
    }
}
