/*
 * Deletes the downloads whose ids are in the request, through the business layer in a
 * read-uncommitted unit of work, and returns an empty response.
 */
using cyravik.Contract.Operations.Download;
using cyravik.Services.Common;
using NHibernate;
using ServiceStack;

namespace cyravik.Services.ObjectRelationFunctions
{
    public class DeleteDownloadsService : dvBaseSessionSecuredService
    {
        public object Post(DeleteDownloads request)
        {
            DeleteDownloadsResponse response = new DeleteDownloadsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.Downloads.DeleteDownloads(request.DownloadIds);
            },
            System.Data.IsolationLevel.ReadUncommitted);
            // The response carries no data.
            return response;
        }
    }
}
