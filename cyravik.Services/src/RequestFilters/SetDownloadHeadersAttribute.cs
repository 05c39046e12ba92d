/*
 * Turns a successful download response into a file transfer. It reads the
 * HttpResponseHeaderDetails stored under HTTPRESPONSEHEADER_DETAILS, then sets content type,
 * length, chunking and a Content-disposition header with a sanitized file name directly on the
 * underlying HttpListenerResponse. Missing details, a non-HttpListener host or an error status
 * leave the response untouched.
 */
using System;
using System.Net;
using cyravik.Data.Dal;
using cyravik.Services.Documents;
using cyravik.Services.Helper;
using ServiceStack;
using ServiceStack.Web;
using log4net;

namespace cyravik.Services.RequestFilters
{
	/// <summary>
	/// IHasResponseFilter Used to inject required response headers for document downloads
	/// </summary>
	internal class SetDownloadHeadersAttribute : Attribute, IHasResponseFilter
	{
        #region Implementation of IResponseFilterBase
        public IResponseFilterBase Copy()
        {
            return (IResponseFilterBase)MemberwiseClone();
        }
        #endregion


        #region Implementation of IResponseFilter

        #pragma warning disable 1591
        public int Priority => 0;
        #pragma warning restore 1591
        
        ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Method to add the required download headers for an HTTP Listener response object
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="response"></param>
        void IHasResponseFilter.ResponseFilter(IRequest req, IResponse res, object response)
        {
            if (!req.Items.ContainsKey("HTTPRESPONSEHEADER_DETAILS"))
            {
                _log.WarnFormat("No download header information found for operation {0}", req.OperationName);
                return;
            }

            var downloadExtrainfo = req.Items["HTTPRESPONSEHEADER_DETAILS"] as HttpResponseHeaderDetails;
            // Only HttpListener responses are handled. Under any other host the download headers
            // are not set, and the response goes out as the service produced it.
            var httpResponse = res.OriginalResponse as HttpListenerResponse;

            if (httpResponse == null)
            {
                _log.WarnFormat("Response is not of type HttpListenerResponse for operation {0}", req.OperationName);
                return;
            }

            // Statuses of 400 and above are left alone, so error bodies are not labelled as file
            // downloads.
            if (httpResponse.StatusCode >= (int)HttpStatusCode.BadRequest)
            {
                _log.DebugFormat("Skipping download headers for operation {0} due to error status code {1}", req.OperationName, httpResponse.StatusCode);
                return;
            }

            httpResponse.SendChunked = false;
            httpResponse.ContentType = downloadExtrainfo.ContentType;
            httpResponse.ContentLength64 = downloadExtrainfo.ContentLength64;
            // A length of 0 switches back to chunked transfer, so a zero from the details still
            // lets a body be streamed without a declared length.
            if (httpResponse.ContentLength64 == 0)
                httpResponse.SendChunked = true;

            var dispositionString = string.Empty;
            if (downloadExtrainfo.DownloadAsAttachment)
            {
                dispositionString = "attachment";
            }
            else
            {
                dispositionString = "inline";
            }
            var filename = clsHelper.GetSanitizedFilename(downloadExtrainfo.FileName);

            try
            {
                httpResponse.Headers["Content-disposition"] = clsHelper.GetContentDisposition(filename, dispositionString);
            }
            catch (Exception ex)
            {
                // If building the header fails, the response becomes 409 Conflict instead of a
                // download without a disposition.
                httpResponse.StatusCode = (int)HttpStatusCode.Conflict;
                _log.ErrorFormat("Error setting content-disposition header: {0}. Details:", ex.Message);
                return;
            }

            // Reached only after all headers are set. It forces 200 over any non-error status the
            // service had set; for example, 201 or 204 becomes 200.
            httpResponse.StatusCode = (int)HttpStatusCode.OK;
            return;
        }
		#pragma warning restore 1591

		#endregion
	}
}
