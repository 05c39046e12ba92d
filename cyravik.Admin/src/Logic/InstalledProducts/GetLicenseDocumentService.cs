/*
 * Returns a license document of an installed product as a stream download.
 * BusinessInstalledProducts supplies the stream together with its content type and file name.
 * These, the stream length and the request's attachment flag are stored in the request items under
 * a fixed key. The class carries the SetDownloadHeaders attribute. Any failure in getting the
 * document becomes a LicenseNotFoundException, which also covers a missing product. GET and POST
 * run the same code.
 */
using AutoMapper;
using cyravik.Admin.Branding;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Helpers;
using cyravik.Admin.RequestFilters;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.AdminContract.Operations.Common;
using ServiceStack;
using System.ServiceModel;
using System.ServiceProcess;
using log4net; 


namespace cyravik.Admin.Logic.InstalledProducts
{
    [SetDownloadHeaders]
    public class GetLicenseDocumentService : dvAdminBaseSessionSecuredService
    {
        public object Get(GetLicenseDocument request)
        {
            return this.Post(request);
        }

        public object Post(GetLicenseDocument request)
        {
            GetLicenseDocumentResponse response = null;

            using (var business = new BusinessInstalledProducts(this.ActiveUserSession))
            {
                // The lookup sits outside the try, so its own exceptions pass through unchanged. A
                // null product goes on into the try, where failures are mapped.
                InstalledProduct product = business.GetProduct(request.ProductFolderName);
                try
                {
                    string contentType = "";
                    string filename = "";
                    var outputStream = business.GetLicenseDocument(product, request.LicenseGuid, out contentType, out filename);
                    // The response wraps the stream returned by the business layer.
                    response = new GetLicenseDocumentResponse(outputStream);

                    HttpResponseHeaderDetails headerDetails = new HttpResponseHeaderDetails
                    {
                        ContentLength64 = outputStream.Length,
                        ContentType = contentType,
                        FileName = filename,
                        DownloadAsAttachment = request.DownloadAsAttachment,
                    };

                    // The key string must match exactly wherever these header details are read
                    // back.
                    this.Request.Items["HTTPRESPONSEHEADER_DETAILS"] = headerDetails;
                }
                catch
                {
                       // Unlike the other not-found exceptions, this one is built without a
                       // message resource.
                       throw new LicenseNotFoundException(this.ActiveUserSession.UiCulture, "GetLicenseDocument");
                    
                }
            }

            return response;
        }
    }
}
