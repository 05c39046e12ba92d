/*
 * Handles an Unlock request by having the business layer release the document with the requested
 * object id, then returns an empty UnlockResponse.
 */
using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;
using System.Data;

namespace cyravik.Services.ObjectFunctions
{
    /// <summary>
    /// Releases a checked-out document without checking in a new version.
    /// </summary>
    public class UnlockService : dvBaseSessionSecuredService
    {
        public object Post(Unlock request)
        {
            var response = new UnlockResponse();

            // The unlock runs inside the unit of work at ReadUncommitted isolation.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.ObjectFunctions.Unlock(request.ObjectId);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
