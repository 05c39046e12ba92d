/*
 * Serves SecuredContent_GetKeys requests over GET and POST. The business layer's GetKeys result is
 * mapped to DTO collections inside a unit of work. Afterwards, each collection's member list is
 * hidden unless the active user appears in it as a Member.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Data.Dal;

using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using NHibernate;
using ServiceStack.Web;

namespace cyravik.Services.Security.SecuredContent
{
    [SupportsRequestContext]
    public class SecuredContent_GetKeysService : dvBaseSessionSecuredService
    {
        public object Get(SecuredContent_GetKeys request)
        {
            return Post(request);
        }

        public object Post(SecuredContent_GetKeys request)
        {
            var response = new SecuredContent_GetKeysResponse();
            UnitOfWorkHelpers.RunBusiness(UnitOfWork,
                (_session, _business) =>
                {
                    var _Result = _business.SecuredContent.GetKeys(request);
                    response.Collections = StaticObjects.AutoMapperInstance.Map<IList<Sccollections>, IList<cyravik.Contract.Dto.dtoSccollections>>(_Result);
                },
                IsolationLevel.ReadUncommitted);


            if (response.Collections != null)
            {
                foreach (var _coll in response.Collections)
                {
                    // A collection counts as not allowed if it has no Users list, or if the
                    // session user appears in it only with a member type other than Member.
                    var _isUserAllowed = _coll.Users != null && _coll.Users.Where(x => x.Scuser == this.ActiveUserSession.User && x.Membertype == dvSecuredContentCollectionMemberType.Member).Count() > 0;
                    // Only the Users list is cleared; the collection itself stays in the response.
                    if (!_isUserAllowed) _coll.Users = null;
                }
            }
            return response;
        }
    }
}
