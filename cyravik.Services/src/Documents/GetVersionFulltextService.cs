/*
 * Returns the stored full text of one version, for GET and POST alike. It calls the business layer
 * inside a read-uncommitted unit of work, and whatever that returns, null included, is placed in
 * the response unchanged.
 */
using System.Data;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;

#endregion

namespace cyravik.Services.Documents
{
    public class GetVersionFulltextService : dvBaseSessionSecuredService
    {
        

        public object Get(GetVersionFulltext request)
        {
            return Post(request);
        }

        public object Post(GetVersionFulltext request)
        {
            GetVersionFulltextResponse response = new GetVersionFulltextResponse();

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                response.Fulltext = _business.Versions.GetVersionFulltext(request.VersionId);

            }, IsolationLevel.ReadUncommitted);


            return response;
        }
    }
}
