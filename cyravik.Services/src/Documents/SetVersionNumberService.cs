/*
 * Hands the whole request to the business layer to set a version number, inside a read-uncommitted
 * unit of work, and returns an empty response once that work completes.
 */
using System.Data;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;

#endregion

namespace cyravik.Services.Documents
{
    public class SetVersionNumberService : dvBaseSessionSecuredService
    {
       

        public object Post(SetVersionNumber request)
        {
            SetVersionNumberResponse response = new SetVersionNumberResponse();

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                _business.Versions.SetVersionNumber(request);
            }, IsolationLevel.ReadUncommitted);


            return response;
        }
    }
}
