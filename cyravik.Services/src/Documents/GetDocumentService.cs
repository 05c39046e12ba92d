using System.Data;
using System.IO;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Data.Dal;
using cyravik.Services.Common;

#endregion

namespace cyravik.Services.Documents
{
    /// <summary>
    /// Streams the file of a document version (by version id, or the latest version of the
    /// object), optionally checking the object out. The download headers are set by the filter.
    /// </summary>
    [cyravik.Services.RequestFilters.SetDownloadHeaders]
    public class GetDocumentService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET and PUT behave exactly like POST.
        /// </summary>
        public object Get(GetDocument request)
        {
            return Post(request);
        }

        public object Put(GetDocument request)
        {
            return Post(request);
        }

        public object Post(GetDocument request)
        {
            // Assigned inside the unit of work and returned after it, so the stream outlives the
            // unit of work.
            Stream documentStream = null;

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                int versionId = request.VersionId;
                // A positive VersionId wins. Otherwise the object's latest version is used; if
                // neither applies, versionId stays as given.
                if (versionId <= 0 && request.ObjectId > 0)
                {
                    Objects o = _session.Get<Objects>(request.ObjectId);
                    if (o != null && o.Latestversion.HasValue) versionId = o.Latestversion.Value;
                }

                string contentType, fileName;
                long fileLength;
                documentStream = _business.Versions.GetDocument(versionId, request.CheckOut, request.DownloadPreviewDocument, request.DownloadPurpose,
                    out contentType, out fileName, out fileLength, request.Comment);

                // Read by the SetDownloadHeaders filter to set the length, type and file name of
                // the response.
                Request.Items["HTTPRESPONSEHEADER_DETAILS"] = new HttpResponseHeaderDetails()
                {
                    ContentLength64 = fileLength,
                    ContentType = contentType,
                    FileName = fileName,
                    DownloadAsAttachment = request.DownloadAsAttachment
                };
            }, IsolationLevel.ReadUncommitted);

            return new GetDocumentResponse(documentStream);
        }
    }
}
