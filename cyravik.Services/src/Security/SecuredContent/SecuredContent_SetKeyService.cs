/*
 * Handles SecuredContent_SetKey over POST only. The business layer's SetKey runs in one unit of
 * work, and its collection is mapped to a DTO. When a user was just created and the mapped
 * collection has no edit date, a second unit of work reloads the collection by id so the response
 * carries its full data.
 */
using System.Data;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using ServiceStack.Web;

namespace cyravik.Services.Security.SecuredContent
{
    [SupportsRequestContext]
    public class SecuredContent_SetKeyService : dvBaseSessionSecuredService
    {       
        public object Post(SecuredContent_SetKey request)
        {
            var response = new SecuredContent_SetKeyResponse();
            UnitOfWorkHelpers.RunBusiness(UnitOfWork,
                (_session, _business) =>
                {
                    var _Result = _business.SecuredContent.SetKey(request);
                    response.Collection = StaticObjects.AutoMapperInstance.Map<Sccollections, cyravik.Contract.Dto.dtoSccollections>(_Result);
                },
                IsolationLevel.ReadUncommitted);

            // A missing Dateedited is taken as the sign that the returned collection is not fully
            // filled; other modes, or a null collection, return the first mapping as is.
            if (request.OperationMode == dvSetKeyMode.CreateUser && response.Collection != null && !response.Collection.Dateedited.HasValue)
            {
                //we have created a new user, user collection however is not filled, read out full data afterwards!
                int colId = response.Collection.Sccollectionid;
                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                {
                    var _Result = _session.Get<Sccollections>(colId);
                    response.Collection = StaticObjects.AutoMapperInstance.Map<Sccollections, cyravik.Contract.Dto.dtoSccollections>(_Result);
                }, IsolationLevel.ReadUncommitted);
            }

            return response;
        }
    }
}
