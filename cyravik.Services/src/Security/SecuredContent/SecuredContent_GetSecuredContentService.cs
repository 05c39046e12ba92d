/*
 * Serves SecuredContent_GetSecuredContent over GET and POST. It passes the request's object id and
 * object type definition id to the business layer's GetSecuredContent and returns that result in
 * the response without mapping.
 */
using System.Data;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;

namespace cyravik.Services.Security.SecuredContent
{
    public class SecuredContent_GetSecuredContentService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET delegates to Post, so both verbs share one code path.
        /// </summary>
        public object Get(SecuredContent_GetSecuredContent request)
        {
            return Post(request);
        }

        public object Post(SecuredContent_GetSecuredContent request)
        {
            var response = new SecuredContent_GetSecuredContentResponse();
            UnitOfWorkHelpers.RunBusiness(UnitOfWork,
                (_session, _business) =>
                {
                    var _Result = _business.SecuredContent.GetSecuredContent(request.ObjectId, request.ObjectTypeDefinitionId);
                    response.Result = _Result;   
                },
                IsolationLevel.ReadUncommitted);
            return response;            
        }
    }
}
