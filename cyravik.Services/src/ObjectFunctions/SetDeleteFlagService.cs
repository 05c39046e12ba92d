/*
 * Sets the delete flag with a reason on the requested objects, and on their children where asked,
 * by passing the list to the delete business logic in one unit of work at read-uncommitted
 * isolation.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Services.Common;
using cyravik.Services.History;
using log4net;
using ServiceStack;
using System.Data;

namespace cyravik.Services.ObjectFunctions
{
    public class SetDeleteFlagService : dvBaseSessionSecuredService
    {

        public object Post(SetDeleteFlag request)
        {
            var response = new SetDeleteFlagResponse();

            // Any element the user may not delete throws and ends the request before the empty
            // response is returned.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.ObjectDelete.SetDeleteFlag(request.DeleteFlagElements);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
