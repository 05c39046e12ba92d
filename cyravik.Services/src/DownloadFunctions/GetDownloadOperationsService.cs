/*
 * Returns download operations for a request: the business layer queries them inside a
 * read-uncommitted unit of work, and AutoMapper turns the entities into DTOs for the response.
 */
using System.Collections.Generic;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Download;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using ServiceStack;

namespace cyravik.Services.DownloadFunctions
{
    public class GetDownloadOperationsService : dvBaseSessionSecuredService
    {
        public object Get(GetDownloadOperations request)
        {
            // GET and POST share one code path, so both verbs behave alike.
            return Post(request);
        }

        public object Post(GetDownloadOperations request)
        {
            GetDownloadOperationsResponse response = new GetDownloadOperationsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
            int totalItemCount;
            IList<Downloadoperations> resultList = _business.Downloads.GetDownloadOperations(request, out totalItemCount);
            // The list is mapped inside the lambda, so the response is filled before RunBusiness
            // returns.
            response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Downloadoperations>, IList<dtoDownloadoperations>>(resultList);
            },
            System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
