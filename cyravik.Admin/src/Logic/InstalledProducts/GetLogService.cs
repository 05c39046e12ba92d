/*
 * Streams one log file of an installed product back to a session-secured caller. The product
 * folder and log name are required. The stream from BusinessInstalledProducts.GetLog is wrapped in
 * a GetLogResponse along with the offset, level filter and append options. The length, content
 * type and file name are stored in the request items for later use when the response is written.
 */
using cyravik.AdminContract.Operations.Common;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.RequestFilters;
using cyravik.Admin.Common;
using cyravik.Admin.Exceptions;
using ServiceStack.Web;
using System.Linq;
using ServiceStack;
using System.IO;
using System.Management;
using log4net;
using Ionic.Zip;
using Trigger.NET.Cron;
using cyravik.AdminContract.Dto;
using log4net.Appender;
using log4net.Filter;
using log4net.Layout;

namespace cyravik.Admin.Logic.InstalledProducts
{
    [SetDownloadHeaders]
    public class GetLogService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetLog request)
        {
            return Post(request);
        }

        public object Post(GetLog request)
        {
            GetLogResponse response = null;

            // Both names are checked before the product is looked up, so a missing value never
            // opens a file.
            if (string.IsNullOrEmpty(request.ProductFolderName))
            {
                throw new LogException(ActiveUserSession.UiCulture, "GetLog Service",
                                    MessagesResources.LogException_EmptyProductName);
            }
            if (string.IsNullOrEmpty(request.LogName))
            {
                throw new LogException(ActiveUserSession.UiCulture, "GetLog Service",
                                    MessagesResources.LogException_EmptyLogName);
            }

            using (BusinessInstalledProducts businessInstalledProducts = new BusinessInstalledProducts(ActiveUserSession))
            {
                var installedProduct = businessInstalledProducts.GetProduct(request.ProductFolderName);
                // GetProduct runs outside this try, so its exceptions pass through unchanged;
                // anything thrown inside becomes a FileNotFoundException and the original error is
                // discarded.
                try
                {
                    string contentFileExtension = "";
                    string fileName = "";
                    long fileSize = 0;

                    // GetLog returns the file size and name through out parameters, and both are
                    // used in the header details below.
                    Stream stream = businessInstalledProducts.GetLog(installedProduct, request.LogName, request.LastModifiedDate, out fileSize, out fileName);
                    // The GetLogResponse constructor sets contentFileExtension through out, and
                    // that extension then selects the content type below.
                    response = new GetLogResponse(stream, request.LineOffset, request.LogLevelFilter, request.Append, fileSize, out contentFileExtension);

                    var httpResponseHeader = new HttpResponseHeaderDetails()
                    {
                        ContentLength64 = response.ContentLength,
                        ContentType = Helpers.ContentType.GetContentTypeForFileExtension(contentFileExtension),
                        FileName = fileName,
                        DownloadAsAttachment = request.DownloadAsAttachment
                    };
                    // Stored under the same key that GetStylesheetService uses for its header
                    // details.
                    Request.Items["HTTPRESPONSEHEADER_DETAILS"] = httpResponseHeader;
                }
                catch
                {
                    throw new FileNotFoundException("Requested file could not be found.");
                }
            }

            return response;
        }
    }
}
