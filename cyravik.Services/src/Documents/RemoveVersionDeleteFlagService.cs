/*
 * Clears the delete flag of one version through the business layer in a read-uncommitted unit of
 * work. The force argument is always false here, unlike the set service, which passes it from the
 * request.
 */
using System.Data;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;

#endregion

namespace cyravik.Services.Documents
{
    public class RemoveVersionDeleteFlagService : dvBaseSessionSecuredService
    {
        public object Post(RemoveVersionDeleteFlag request)
        {
            RemoveVersionDeleteFlagResponse response = new RemoveVersionDeleteFlagResponse();

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                _business.Versions.ToggleVersionDeleteFlag(request.VersionId, false, false);
            }, IsolationLevel.ReadUncommitted);


            return response;
        }
    }
}
