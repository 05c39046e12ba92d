/*
 * Handles a DeleteAcls request in two separate units of work. The first deletes the entries and
 * collects their object ids, and the second flags those objects through UpdateSecurityForObjects.
 * The response carries no data.
 */
using System.Collections.Generic;
using ServiceStack;
using ServiceStack.DataAnnotations;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Dto;
using cyravik.Services.Common;
using cyravik.Data.Dal;
using cyravik.Services.Security;

namespace cyravik.Services.Security
{
    public class DeleteAclsService : dvBaseSessionSecuredService
    {
        public object Post(DeleteAcls request)
        {
            DeleteAclsResponse response = new DeleteAclsResponse();
            List<int> objectIdList = null;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                objectIdList = _business.AclSecurity.DeleteAcls(request.SecurityIdList);
            });

            // The flag step is skipped only if the first step never assigned the id list.
            if (objectIdList != null)
            {
                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                {
                    _business.AclSecurity.UpdateSecurityForObjects(objectIdList);
                });
            }

            return response;
        }
    }
}
