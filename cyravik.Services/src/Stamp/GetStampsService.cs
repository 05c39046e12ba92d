/*
 * Returns the stamps matched by the request as DTOs, read inside a read-uncommitted unit of work.
 */
using System.Data;
using System.Collections.Generic;
using cyravik.Contract.Operations.Stamp;
using cyravik.Data.Dal;
using NHibernate;
using cyravik.Services.Common;
using cyravik.Contract.Dto;

namespace cyravik.Services.Stamp
{
    public class GetStampsService : dvBaseSessionSecuredService
    {
        public object Get(GetStamps request) { return Post(request); }
        public object Post(GetStamps request)
        {
            GetStampsResponse response = new GetStampsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // The whole request is handed to the Stamps business component, so every selection
                // criterion is applied there.
                IList<Stamps> tmpResults = _business.Stamps.GetStamps(request);
                // A null or empty result becomes an empty list, so ResultStamps is never left null
                // in the response.
                if (tmpResults != null && tmpResults.Count > 0)
                {
                    response.ResultStamps = StaticObjects.AutoMapperInstance.Map<IList<Stamps>, IList<dtoStamps>>(tmpResults);
                }
                else
                {
                    response.ResultStamps = new System.Collections.Generic.List<dtoStamps>();
                }
            }, IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
