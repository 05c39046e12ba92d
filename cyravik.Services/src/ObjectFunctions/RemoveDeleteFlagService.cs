/*
 * Clears the delete flag for the requested objects, and for their children where asked, by handing
 * the whole list to the delete business logic in one unit of work at read-uncommitted isolation.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using log4net;
using ServiceStack;
using System.Data;
using System.Web;

namespace cyravik.Services.ObjectFunctions
{
    public class RemoveDeleteFlagService : dvBaseSessionSecuredService
    {

        public object Post(RemoveDeleteFlag request)
        {
            var response = new RemoveDeleteFlagResponse();

            // A rights failure on any element throws out of the unit of work, so the response is
            // returned only when every element was processed.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.ObjectDelete.RemoveDeleteFlag(request.DeleteFlagElements);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
