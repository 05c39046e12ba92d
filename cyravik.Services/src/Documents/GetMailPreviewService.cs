/*
 * Returns the business layer's preview of a mail version, for GET and POST alike. A mail file
 * uploaded with the request is passed on only when it is the single file and is named
 * "FileContent" (case ignored). The response is returned exactly as the business layer builds it,
 * null included, from a read-uncommitted unit of work.
 */
using System.Data;
using System.Linq;

#region Using Directives

using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;

using NHibernate;

using ServiceStack;

using ServiceStack.Host;



#endregion

namespace cyravik.Services.Documents
{
    public class GetMailPreviewService : dvBaseSessionSecuredService
    {
        public object Get(GetMailPreview request)
        {
            return Post(request);
        }

        public object Post(GetMailPreview request)
        {
            GetMailPreviewResponse response = null;

            HttpFile mailFile = null;
            if (this.Request.Files.Length == 1)
            {
                mailFile = this.Request.Files.FirstOrDefault(f => f.Name.EqualsIgnoreCase("FileContent")) as HttpFile;
            }

            cyravik.Services.Common.UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                response = 
                _business.Versions.GetMailPreview(request.VersionId, mailFile);

            }, IsolationLevel.ReadUncommitted);

            
            return response;
        }
    }
}
