/*
 * Serves one attachment of a stored mail version as a download, for GET and POST alike. Post first
 * repairs a mis-decoded attachment name. It then asks the business layer for the attachment file.
 * If that file exists, Post returns it along with header details (length, MIME type, file name,
 * attachment flag) placed in the request items; otherwise it answers 404.
 */
using System.Data;
using System.Linq;
using System.Net;
using System.Web.Management;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;

using NHibernate;

using ServiceStack;

using ServiceStack.Host;


#endregion

namespace cyravik.Services.Documents
{
    [cyravik.Services.RequestFilters.SetDownloadHeaders]
    public class GetMailAttachmentService : cyravik.Services.Common.dvBaseSessionSecuredService
    {
        public object Get(GetMailAttachment request)
        {
            return Post(request);
        }

        public object Post(GetMailAttachment request)
        {
            if (!string.IsNullOrEmpty(request.AttachmentName))
            {
                if (Request.ContentType?.Contains("multipart/form-data") == true)
                {
                    // Only on hosts whose default code page is not UTF-8: the name is turned back
                    // into bytes with the default code page and decoded as UTF-8. Example: if the
                    // default is Windows-1252, "ü" sent as UTF-8 bytes C3 BC arrives as "Ã¼";
                    // GetBytes gives C3 BC again and UTF-8 yields "ü".
                    if ( System.Text.Encoding.Default.CodePage != System.Text.Encoding.UTF8.CodePage)
                    {
                        
                        try
                        {
                            byte[] utfByte = System.Text.Encoding.Default.GetBytes(request.AttachmentName);
                            string revConvret = System.Text.Encoding.UTF8.GetString(utfByte);
                            // A replacement character in the result means the bytes were not valid
                            // UTF-8, so the name as received is kept.
                            if (!revConvret.Contains("\uFFFD")) // invalid char
                            {
                                request.AttachmentName = revConvret;
                            }
                        }
                        catch
                        { }
                    }
                }
            }

            cyravik.Contract.Operations.Documents.GetMailAttachmentResponse response = null;

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                string mimeType = "";
                string filename = "";
                HttpFile mailFile = null;
                // An uploaded mail file is used only when the request carries exactly one file and
                // it is named "FileContent" (case ignored); otherwise null is passed on.
                if (this.Request.Files.Length == 1)
                {
                    mailFile = this.Request.Files.FirstOrDefault(f => f.Name.EqualsIgnoreCase("FileContent")) as HttpFile;
                }

                string mailPreviewFile = _business.Versions.GetMailAttachment(request.VersionId, request.AttachmentName, mailFile, out mimeType, out filename);

                // An empty path or a path to a missing file leaves response null and leads to the
                // 404 below.
                if (!string.IsNullOrEmpty(mailPreviewFile) && System.IO.File.Exists(mailPreviewFile))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(mailPreviewFile);
                    response = new Contract.Operations.Documents.GetMailAttachmentResponse(mailPreviewFile);
                    HttpResponseHeaderDetails headerDetails = new HttpResponseHeaderDetails()
                    {
                        ContentLength64 = fi.Length,
                        ContentType = mimeType,
                        FileName = filename,
                        DownloadAsAttachment = true
                    };


                    // The header details go into the request items under this key for later stages
                    // of the same request; the key string must stay the same wherever it is read.
                    Request.Items["HTTPRESPONSEHEADER_DETAILS"] = headerDetails;
                }

            }, IsolationLevel.ReadUncommitted);

            if (response != null)
            {
                return response;
            }
            

            return new HttpError(HttpStatusCode.NotFound,"404", string.Format("Attachment {0} not found", request.AttachmentName ));
        }
    }
}
