/*
 * Returns the thumbnail bytes for an object, for GET and POST alike, read in a read-uncommitted
 * unit of work.
 */
using System.Data;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.ServiceExtensionPlugin;
using cyravik.Services.Common;

#endregion

using ServiceStack;

namespace cyravik.Services.Documents
{
    public class GetThumbnailService : dvBaseSessionSecuredService
    {


        public object Get(GetThumbnail request)
        {
            return Post(request);
        }

        public object Post(GetThumbnail request)
        {
           
            byte[] thumbnailData = null;

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {

                thumbnailData = _business.Versions.GetThumbnail(request.ObjectId);

            }, IsolationLevel.ReadUncommitted);

            // The business layer is asked by ObjectId, not by version id. Null bytes mean there is
            // no thumbnail and give a 404 HttpResult with a plain message instead of a response
            // DTO.
            if (thumbnailData != null)
            {
                GetThumbnailResponse response = new GetThumbnailResponse(thumbnailData);
                return response;
            }
            
            return new ServiceStack.HttpResult(System.Net.HttpStatusCode.NotFound, "No thumbnail image available");
        }
    }
}
