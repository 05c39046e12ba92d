/*
 * Handles a SetVersion request by running the versions business call inside a read-uncommitted
 * unit of work and returning the upload GUID that the call produces.
 */
using cyravik.Contract;
using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;
using NHibernate;
namespace cyravik.Services.Documents
{
    public class SetVersionService : dvBaseSessionSecuredService
    {
        public object Post(SetVersion request)
        {
            SetVersionResponse response = new SetVersionResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
            string docUploadGuid;
            // The GUID arrives through the out parameter, and it is the only result copied into
            // the response.
            _business.Versions.SetVersion(request, false, out docUploadGuid);
            response.DocUploadGuid = docUploadGuid;
            },
            System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
