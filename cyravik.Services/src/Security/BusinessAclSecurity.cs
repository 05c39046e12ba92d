/*
 * Reads, writes and deletes ACL entries (Aclsecurity rows) for the active user session. Before
 * acting on a target object, it checks the caller's rights on it through the rule-based security
 * component. GetAcls first narrows the requested ids to objects passing that check, then loads
 * their entries and attaches the referenced user and rule records. SetAcls validates every
 * submitted entry before saving any. DeleteAcls checks each entry as it goes and returns the
 * affected object ids. The services pass those ids to UpdateSecurityForObjects, which only sets a
 * flag on the objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Dto;
using cyravik.Services.Security;
using cyravik.Services.Common;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using NHibernate.Criterion;
using cyravik.Services.Helper;

namespace cyravik.Services.Security
{
    class BusinessAclSecurity : BusinessBase
    {
        internal BusinessAclSecurity(BusinessContext context)
            : base(context)
        {
        }

        internal List<dtoAclsecurity> GetAcls(List<int> objectList, bool includeSystemAcls)
        {
            // Every object type from the ObjectTypes component, mapped to an int array, is passed
            // as the type filter for the rule-based lookup below.
            int[] objectTypesWithAclSecurity = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, int[]>(Business.ObjectTypes.GetObjectTypes());

            // Passed as the required rights to the rule-based lookup; SetAcls and DeleteAcls build
            // the same value for their own checks.
            AccessRights requiredAccessRights = new AccessRights(1024);

            DetachedCriteria authorizedObjectsCriteria = DetachedCriteria
                .For<Objects>("obj")
                .Add(Restrictions.In("Objectid", objectList));

            int totalCount;
            // Requested ids that this lookup does not return simply get no entries in the result,
            // without any error being raised.
            IList<Objects> authorizedObjects = Business.RuleBasedSecurity.GetResultSetForCriteria(objectTypesWithAclSecurity, authorizedObjectsCriteria,
                requiredAccessRights, null, 0, 0, false, out totalCount, 0);

            List<int> authorizedObjectidList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, List<int>>(authorizedObjects);

            // Only entries attached to objects that passed the rights lookup are queried.
            var criteria = Session
                .CreateCriteria<Aclsecurity>()
                .Add(Restrictions.In("Secobject", authorizedObjectidList));

            // Without system ACLs only Sectype 0 entries are kept, which is the only type SetAcls
            // creates and DeleteAcls accepts.
            if (!includeSystemAcls)
                criteria.Add(Restrictions.Eq("Sectype", 0));

            var records = criteria.List<Aclsecurity>();

            List<dtoAclsecurity> returnList = StaticObjects.AutoMapperInstance.Map<IList<Aclsecurity>, List<dtoAclsecurity>>(records);

            // Each entry may cost two extra Session.Get calls; an id of 0 or below, or a record
            // that is not found, leaves the related object unset.
            foreach (dtoAclsecurity acl in returnList)
            {
                if (acl.Secuser > 0)
                {
                    Objects user = Session.Get<Objects>(acl.Secuser);
                    if (user != null)
                        acl.SecuserObject = StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(user);
                }

                if (acl.Secrule > 0)
                {
                    Constr constr = Session.Get<Constr>(acl.Secrule);
                    if (constr != null)
                        acl.SecruleObject = StaticObjects.AutoMapperInstance.Map<Constr, dtoConstr>(constr);
                }
            }

            return returnList;
        }

        internal void UpdateSecurityForObjects(IEnumerable<int> objectIdList)
        {
            // Bulk HQL update that only writes the value 2 into Updateabspath for the given ids;
            // the services call it in a separate unit of work after changing ACLs.
            var query = Session.CreateQuery("UPDATE Objects SET Updateabspath=2 WHERE Objectid IN (:objectIdList)")
                .SetParameterList("objectIdList", objectIdList);
            query.ExecuteUpdate();
        }


        /// <summary>
        /// Works in two passes: the first validates every entry and throws before anything is
        /// saved, the second creates or updates and saves each entry. A null or empty list returns
        /// null.
        /// </summary>
        internal IList<Aclsecurity> SetAcls(List<Aclsecurity> submittedAcls)
        {
            AccessRights requiredAccessRights = new AccessRights(1024);

            if (submittedAcls == null || submittedAcls.Count == 0)
                return null;

            List<int> objectIdList = new List<int>();
            List<int> userIdList = new List<int>();

            foreach (Aclsecurity acl in submittedAcls)
            {
                // userIdList remembers ids already validated, so each distinct user or group is
                // looked up once; GetUserOrGroup throws for an invalid one.
                if (!userIdList.Contains(acl.Secuser))
                {
                    Objects user = this.GetUserOrGroup(acl.Secuser);
                    userIdList.Add(user.Objectid);
                }

                // Only plain entries with Sectype 0 and no rule may be submitted; any other entry
                // aborts the whole request before any save.
                if (acl.Sectype > 0 || acl.Secrule > 0)
                {
                    LocalizedServerMessage errorMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAcls", "SetAcls_InvalidDataFormatException_WrongSecTypeOrSecRule");
                    throw new InvalidDataFormatException(ActiveUserSession.Userloginname, errorMessage);
                }

                // Rights are checked once per distinct object; on success Secobject is set to the
                // loaded object's id.
                if (!objectIdList.Contains(acl.Secobject))
                {
                    Objects obj;
                    AccessRights accessRights = Business.RuleBasedSecurity.GetAccessRightsForObject(acl.Secobject, out obj);
                    if (accessRights.HasAtLeast(requiredAccessRights))
                    {
                        objectIdList.Add(obj.Objectid);
                        acl.Secobject = obj.Objectid;
                    }
                    else
                    {
                        LocalizedServerMessage errorMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAcls", "SetAcls_InsufficientAccessRightsException", obj.Name, obj.Objectid);
                        throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname,
                            errorMessage);
                    }
                }
            }

            List<Aclsecurity> returnList = new List<Aclsecurity>();

            foreach (Aclsecurity acl in submittedAcls)
            {
                // FindAcl matches on Securityid plus Secobject, so a submitted entry carrying an
                // existing security id for the same object updates it; every other entry becomes a
                // new row.
                Aclsecurity createdAcl = this.FindAcl(acl);

                if (createdAcl == null)
                {
                    // New entries always get Sectype 0 and the session's user as creator; the
                    // submitted Securityid is not copied.
                    createdAcl = new Aclsecurity()
                    {
                        Secobject = acl.Secobject,
                        Sectype = 0,
                        Secuser = acl.Secuser,
                        Datecreated = DateTime.Now,
                        Usercreated = ActiveUserSession.User,
                        Createdusername = ActiveUserSession.Userloginname,
                        Validfrom = acl.Validfrom,
                        Validto = acl.Validto,
                        Secright = acl.Secright
                    };
                }
                else
                {
                    // An existing entry keeps its object, user and creation data; only validity
                    // dates, rights and editor fields change.
                    createdAcl.Validfrom = acl.Validfrom;
                    createdAcl.Validto = acl.Validto;
                    createdAcl.Dateedited = DateTime.Now;
                    createdAcl.Useredited = ActiveUserSession.User;
                    createdAcl.Editedusername = ActiveUserSession.Userloginname;

                    AccessRights accessRights = new AccessRights(createdAcl.Secright);
                    if (accessRights.NoAccess)
                    {
                        createdAcl.Secright = acl.Secright;
                    }
                    else
                    {
                        createdAcl.Secright = acl.Secright;
                    }
                }

                Session.SaveOrUpdate(createdAcl);

                // The returned list holds the saved instances in submitted order.
                returnList.Add(createdAcl);
            }

            return returnList;
        }

        /// <summary>
        /// Ids with no entry are skipped. A Sectype other than 0, or an object without the required
        /// rights, throws, though entries earlier in the loop were already passed to
        /// Session.Delete. Returns the distinct object ids of the deleted entries.
        /// </summary>
        internal List<int> DeleteAcls(List<int> securityIdList)
        {
            List<int> objectIdList = new List<int>();
            AccessRights requiredAccessRights = new AccessRights(1024);

            foreach (int securityId in securityIdList)
            {
                Aclsecurity acl = Session.Get<Aclsecurity>(securityId);
                if (acl == null)
                    continue;

                if (acl.Sectype != 0)
                {
                    LocalizedServerMessage errorMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteAcls", "DeleteAcls_InsufficientAccessRightsException_WrongSecType");
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, errorMessage);
                }

                if (!objectIdList.Contains(acl.Secobject))
                {
                    Objects obj;
                    AccessRights accessRights = Business.RuleBasedSecurity.GetAccessRightsForObject(acl.Secobject, out obj);
                    if (accessRights.HasAtLeast(requiredAccessRights))
                        objectIdList.Add(obj.Objectid);
                    else
                    {
                        LocalizedServerMessage errorMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteAcls", "DeleteAcls_InsufficientAccessRightsException", obj.Name, obj.Objectid);
                        throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, errorMessage);
                    }
                }

                Session.Delete(acl);
            }

            return objectIdList;
        }

        /// <summary>
        /// UniqueResult yields null when nothing matches and throws if more than one row matches.
        /// </summary>
        private Aclsecurity FindAcl(Aclsecurity acl)
        {
            var criteria = Session
                .CreateCriteria<Aclsecurity>()
                .Add(Restrictions.Eq("Securityid", acl.Securityid))
                .Add(Restrictions.Eq("Secobject", acl.Secobject))
                .Add(Restrictions.Eq("Sectype", 0));

            var duplicateAcl = criteria.UniqueResult<Aclsecurity>();
            return duplicateAcl;
        }


        /// <summary>
        /// Accepts the id only if the object exists, has the session's Systemreference and an
        /// Objecttype of at most 2; otherwise it throws InvalidUserException.
        /// </summary>
        internal Objects GetUserOrGroup(int userOrGroupId)
        {
            Objects objects = Session.Get<Objects>(userOrGroupId);
            if (objects == null || objects.Systemreference != ActiveUserSession.Systemreference || objects.Objecttype > 2)
            {
                LocalizedServerMessage errorMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAcls", "SetAcls_InvalidUserException_UserNotFound", userOrGroupId);
                throw new InvalidUserException(ActiveUserSession.Userloginname, errorMessage);
            }

            return objects;
        }
    }
}
