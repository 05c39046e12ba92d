/*
 * Exposes ACL retrieval over both GET and POST, with GET delegating to the POST handler. That
 * handler runs GetAcls in one unit of work and puts its list into the response. The request's
 * include-system flag decides whether entries with a nonzero Sectype are returned.
 */
using System.Linq;
using ServiceStack;
using ServiceStack.DataAnnotations;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Dto;
using cyravik.Services.Common;
using cyravik.Data.Dal;
using cyravik.Services.Security;

namespace cyravik.Services.Security
{
    /// <summary>
    /// Retrieves the security-descriptor, i. e. all security entries from the database for the passed object-ids.
    /// </summary>
    public class GetAclsService : dvBaseSessionSecuredService
    {
        public object Get(GetAcls request)
        {
            return this.Post(request);
        }

        public object Post(GetAcls request)
        {
            GetAclsResponse response = new GetAclsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                response.AclList = _business.AclSecurity.GetAcls(request.ObjectIdList, request.IncludeSystemAcls);
            });

            return response;
        }
    }
}
