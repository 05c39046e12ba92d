/*
 * Stores the full text from the request on one version through the business layer, inside a
 * read-uncommitted unit of work, and returns an empty response once that work completes.
 */
using System.Data;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;

#endregion

namespace cyravik.Services.Documents
{
    public class SetVersionFulltextService : dvBaseSessionSecuredService
    {
        
        public object Post(SetVersionFulltext request)
        {
            SetVersionFulltextResponse response = new SetVersionFulltextResponse();

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                _business.Versions.SetVersionFulltext(request.VersionId, request.Fulltext);
            }, IsolationLevel.ReadUncommitted);
            

            return response;
        }
    }
}
