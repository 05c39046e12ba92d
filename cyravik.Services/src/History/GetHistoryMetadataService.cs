/*
 * Returns the property list recorded for one history logging entry. GET is forwarded to POST,
 * which reads the entry through the logging business layer inside a unit of work at
 * read-uncommitted isolation.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Browsing;
using cyravik.Services.Common;
using log4net;
using ServiceStack;
using System.Data;
using System.Web;

namespace cyravik.Services.History
{
    public class GetHistoryMetadataService : dvBaseSessionSecuredService
    {
        public object Get(GetHistoryMetadata request)
        {
            // GET and POST share one code path, so either verb gives the same result.
            return Post(request);
        }

        public object Post(GetHistoryMetadata request)
        {
            var response = new GetHistoryMetadataResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                response.ObjectPropertyList = _business.Logging.GetHistoryMetadata(request.LoggingId);               

            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
