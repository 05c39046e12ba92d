/*
 * Handles a DeleteStamp request by running BusinessStamps.DeleteStamp inside a unit of work and
 * returning an empty DeleteStampResponse.
 */
using ServiceStack;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Services.Common;
using cyravik.Contract.Operations.Browsing;
using cyravik.Services.RequestFilters;
using cyravik.Contract.Operations.Stamp;

namespace cyravik.Services.Stamp
{
    [NeedsLocalAdminRights]
    public class DeleteStampService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Deletes a stamp.
        /// </summary>
        /// <param name="request">The incoming payload.</param>
        /// <returns>dvResponse.</returns>
        public new object Post(DeleteStamp request)
        {
            var response = new DeleteStampResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (_session, _business) =>
                {
                    // Only the id is passed on. The existence check and the system-reference check
                    // against the session context happen inside the business call.
                    _business.Stamps.DeleteStamp(request.StampId);
                }
                , System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
