/*
 * Maps the request's DTOs to entities and stores them through SetAcls in one unit of work, mapping
 * the result back into the response. Then, in a second unit of work, it flags every object named
 * in that result.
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
    /// <summary>
    /// Establishes (or updates) access-control-list entries for user-access to objects
    /// and marks the affected objects for a security update.
    /// </summary>
    public class SetAclsService : dvBaseSessionSecuredService
    {
        public object Post(SetAcls request)
        {
            SetAclsResponse response = new SetAclsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                List<Aclsecurity> submittedAcls = StaticObjects.AutoMapperInstance.Map<List<dtoAclsecurity>, List<Aclsecurity>>(request.AclList);

                IList<Aclsecurity> processedAcls = _business.AclSecurity.SetAcls(submittedAcls);
                response.AclList = StaticObjects.AutoMapperInstance.Map<IList<Aclsecurity>, IList<dtoAclsecurity>>(processedAcls);
            });

            // A HashSet collapses repeated object ids, so each object is flagged once however many
            // entries it received.
            System.Collections.Generic.HashSet<int> objectIdList = new System.Collections.Generic.HashSet<int>();
            foreach (var acl in response.AclList)
            {
                objectIdList.Add(acl.Secobject);
            }

            // Flagging runs in its own unit of work, only after the ACL changes have been
            // processed and mapped.
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.AclSecurity.UpdateSecurityForObjects(objectIdList);
            });

            return response;
        }
    }
}
