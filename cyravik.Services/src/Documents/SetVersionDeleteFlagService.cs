/*
 * Sets the delete flag of one version through the business layer in a read-uncommitted unit of
 * work. The request's ForceLastVersionDelete is passed on, so whether the last version may be
 * flagged is decided there.
 */
using System.Data;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;

#endregion

namespace cyravik.Services.Documents
{
    public class SetVersionDeleteFlagService : dvBaseSessionSecuredService
    {
        public object Post(SetVersionDeleteFlag request)
        {
            SetVersionDeleteFlagResponse response = new SetVersionDeleteFlagResponse();

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                _business.Versions.ToggleVersionDeleteFlag(request.VersionId, true ,request.ForceLastVersionDelete);
            }, IsolationLevel.ReadUncommitted);


            return response;
        }
    }
}
