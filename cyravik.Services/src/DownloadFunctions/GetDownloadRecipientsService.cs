/*
 * Returns the recipient list of one download, chosen by request.Downloadid, to a logged-in
 * session: the business layer loads the rows in a read-uncommitted unit of work and AutoMapper
 * turns them into DTOs.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Download;
using cyravik.Services.Common;

namespace cyravik.Services.DownloadFunctions
{
    public class GetDownloadRecipientsService : dvBaseSessionSecuredService
    {
        public object Get(GetDownloadRecipients request)
        {
            // GET and POST share one code path, so both verbs accept the same request fields.
            return Post(request);
        }

        public object Post(GetDownloadRecipients request)
        {
            GetDownloadRecipientsResponse response = new GetDownloadRecipientsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                var list = _business.Downloads.GetDownloadRecipients(request.Downloadid);
                
                response.ResultList = StaticObjects.AutoMapperInstance.Map<System.Collections.Generic.IList<Data.Dal.Downloadrecipients>, System.Collections.Generic.IList<dtoDownloadrecipients>>(list);
                
            }, System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
