/*
 * Reads, validates, saves and deletes access rules and their assignments to users and groups.
 * Access rules are Constr rows whose Constrainttype is "R" in any case, and assignments are
 * Groupsandrules rows. Every query and write is checked against the system reference of the
 * validated request context, and the first item that fails a check stops the method with a
 * localized AccessRuleException or InvalidSystemReferenceException. Rule deletion only marks a
 * rule DeleteTriggered, and is refused while an assignment still references the rule. Both
 * assignment write methods finish with one ClearSecurityCache call after their loop.
 */
#pragma warning disable 1591

namespace cyravik.Services.Security
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
    using cyravik.Contract.Common;
	using cyravik.Contract.Dto;
	using cyravik.Contract.Exceptions;
	using cyravik.Data.Dal;
	using cyravik.Services.Common;
	using cyravik.Services.Constraints;
	using cyravik.Services.Helper;
    using NHibernate;
    using NHibernate.Criterion;
    using cyravik.Contract.Operations.SecurityFunctions;
    using dDAL = cyravik.Data.Dal;

    internal class BusinessAccessRuleSecurity : BusinessBase
	{
		internal BusinessAccessRuleSecurity(BusinessContext context) : base(context)
		{
		}


        /// <summary>
        /// Returns the type "R" rules of the caller's system. A positive FilterByConstrId narrows
        /// the result to that single id and wins over FilterByObjectTypeId, which is applied only
        /// when no constraint id is given. Zero or negative filters return every rule of the
        /// system.
        /// </summary>
        public IList<Constr> GetAccessRules(LocalAdmin_GetAccessRules request)
        {
            // InsensitiveLike without wildcards is a case-insensitive equality, so stored types
            // "R" and "r" both match.
            ICriteria queryOverConstraints = this.Session.CreateCriteria<dDAL.Constr>()
                .Add(Restrictions.InsensitiveLike("Constrainttype", "R"))
                .Add(Restrictions.Eq("Systemreference", this.ValidatedRequestContext.SystemReferenceId));

            if (request.FilterByConstrId > 0)
            {
                queryOverConstraints.Add(Restrictions.Eq("Constrid", request.FilterByConstrId));
            }
            else if (request.FilterByObjectTypeId >0)
            {
                queryOverConstraints.Add(Restrictions.Eq("Objecttype", request.FilterByObjectTypeId));
            }

            return queryOverConstraints.List<dDAL.Constr>();

        }

        /// <summary>
        /// Saves each incoming rule in list order: a positive Constrid updates the stored rule, any
        /// other value inserts a new one. The returned list holds the persistent objects (the
        /// loaded row for updates, the incoming object for inserts), so the caller gets ids and
        /// audit fields back.
        /// </summary>
        internal List<Constr> SetAccessRules(List<Constr> constraintList)
        {
            // stores ready to save constraints
            List<dDAL.Constr> workingList = new List<dDAL.Constr>();
            foreach (Constr access in constraintList)
            {
                // The incoming rule must claim the caller's own system; for updates the stored row
                // is compared as well further down.
                if (access.Systemreference != this.ValidatedRequestContext.SystemReferenceId)
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRules", "SetAccessRules_InvalidSystemReferenceException", access.Constrainttype);
                    throw new InvalidSystemReferenceException(this.ActiveUserSession.Userloginname, errMsg);
                }

                // ToUpper makes the type check case-insensitive; null and empty types are rejected
                // before ToUpper could be reached.
                if (String.IsNullOrEmpty(access.Constrainttype) || access.Constrainttype.ToUpper() != "R")
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRules", "SetAccessRules_AccessRuleException_WrongConstraintType", access.Constrainttype);
                    throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                }
                // A rule without items is refused, so every saved rule has at least one item to
                // renumber and attach.
                if (access.Constritems == null || access.Constritems.Count == 0)
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRules", "SetAccessRules_AccessRuleException_NoRuleDetails");
                    throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                }
                // While a rule's status is HealthCheckPending it cannot be saved.
                if (access.Constrstatus == (int)cyravik.Contract.Common.dvConstraintStatus.HealthCheckPending)
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRules", "SetAccessRules_AccessRuleException_NoUpdateDuringHealthCheck");
                    throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                }

                // Renumbers item positions to 0..n-1 in their current order, closing gaps; for
                // example positions 3, 7, 9 become 0, 1, 2. The sorted list holds the same item
                // objects, so access.Constritems sees the new values.
                var itemsSorted = access.Constritems.OrderBy(x => x.Position).ToList();
                for (int i = 0; i < itemsSorted.Count; i++)
                    itemsSorted[i].Position = i;

                // Points every item back at its owning rule, so the parent reference is set before
                // Save on the insert path.
                foreach (Constritems item in access.Constritems)
                {
                    item.Constr = access;
                }

                // update q with hash
                var qConverted = this.Business.BackendConstraintReader.GetConstraintRules(access);

                dDAL.Constr persistentAccess = null;
                // A positive Constrid means an existing rule; zero or a negative value is taken as
                // a new rule.
                if (access.Constrid > 0)
                {
                    // update
                    persistentAccess = this.Session.Get<dDAL.Constr>(access.Constrid);
                    // A rule already marked DeleteTriggered is reported as not found, so a rule
                    // being deleted cannot be edited again.
                    if (persistentAccess == null || persistentAccess.Constrstatus == (int)cyravik.Contract.Common.dvConstraintStatus.DeleteTriggered)
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRules", "SetAccessRules_AccessRuleException_ConstraintNotFound", access.Constrid);
                        throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                    }
                    // The stored rule must also be of type "R" and keep its system reference and
                    // object type. The assignments below therefore write back values equal to the
                    // stored ones, and only the name and items really change.
                    if (String.IsNullOrEmpty(persistentAccess.Constrainttype) || persistentAccess.Constrainttype.ToUpper() != "R"
                        || persistentAccess.Systemreference != access.Systemreference
                        || persistentAccess.Objecttype != access.Objecttype)
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRules", "SetAccessRules_AccessRuleException_ConstraintMismatch", access.Constrainttype);
                        throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                    }

                    // Dropping the stored items before adding the incoming ones replaces the whole
                    // item list, not merges it. The new Sectoken and edit stamps mark the row as
                    // changed.
                    persistentAccess.Constritems.Clear();
                    persistentAccess.Sectoken = Guid.NewGuid();
                    persistentAccess.Dateedited = DateTime.Now;
                    persistentAccess.Useredited = this.ValidatedRequestContext.UserSession.User;
                    persistentAccess.Editedusername = this.ValidatedRequestContext.UserSession.Userloginname;
                    this.Session.Update(persistentAccess);
                    // Clear evicts every entity tracked by the session, including
                    // persistentAccess. The object keeps its in-memory values, and the later
                    // Update reattaches it together with the incoming items.
                    this.Session.Clear();

                    // Moves the incoming items onto the persistent rule and repoints their parent,
                    // replacing the link set at the top of the loop.
                    foreach (var item in access.Constritems)
                    {
                        item.Constr = persistentAccess;
                        persistentAccess.Constritems.Add(item);
                    }

                    persistentAccess.Constraintname = access.Constraintname;
                    persistentAccess.Constrainttype = access.Constrainttype;
                    persistentAccess.Objecttype = access.Objecttype;
                    persistentAccess.Systemreference = access.Systemreference;

                    // Saving a rule always returns its status to Normal, whatever status was
                    // stored before.
                    persistentAccess.Constrstatus = (int)cyravik.Contract.Common.dvConstraintStatus.Normal;

                    this.Session.Update(persistentAccess);
                    // Updates are flushed at once for each rule; inserts only call Save and are
                    // written whenever the session next flushes.
                    this.Session.Flush();
                    workingList.Add(persistentAccess);
                }
                else
                {
                    // A new rule starts in Normal status with a fresh Sectoken and creation
                    // stamps; client-supplied values for these fields are overwritten.
                    access.Constrstatus = (int)cyravik.Contract.Common.dvConstraintStatus.Normal;
                    access.Sectoken = Guid.NewGuid();
                    access.Datecreated = DateTime.Now;
                    access.Usercreated = this.ValidatedRequestContext.UserSession.User;
                    access.Createdusername = this.ValidatedRequestContext.UserSession.Userloginname;
                    this.Session.Save(access);
                    workingList.Add(access);
                }
            }
            return workingList;
        }



        /// <summary>
        /// Soft-deletes rules by setting them to DeleteTriggered; no row is removed here. Ids that
        /// do not exist, or rules already marked DeleteTriggered or DeletePending, are skipped
        /// silently, so repeating a request is harmless.
        /// </summary>
        internal void DeleteAccessRules(List<int> constrIdList)
        {
            foreach (int constrId in constrIdList)
            {
                Constr objToDelete = this.Session.Get<Constr>(constrId);
                if (objToDelete == null
                    || objToDelete.Constrstatus == (int)cyravik.Contract.Common.dvConstraintStatus.DeleteTriggered
                    || objToDelete.Constrstatus == (int)cyravik.Contract.Common.dvConstraintStatus.DeletePending)
                    continue;
                // A rule of another system stops the whole call rather than being skipped.
                if (objToDelete.Systemreference != this.ValidatedRequestContext.SystemReferenceId)
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteAccessRules", "DeleteAccessRules_InvalidSystemReferenceException", objToDelete.Constrainttype);
                    throw new InvalidSystemReferenceException(this.ActiveUserSession.Userloginname, errMsg);
                }
                if (String.IsNullOrEmpty(objToDelete.Constrainttype) || objToDelete.Constrainttype.ToUpper() != "R")
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteAccessRules", "DeleteAccessRules_AccessRuleException_WrongConstraintType", objToDelete.Constrid);
                    throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                }

                // check if rule is in use
                ICriteria queryCheckRuleUse = this.Session.CreateCriteria<Groupsandrules>()
                    .Add(Restrictions.Eq("Rule", objToDelete))
                    .SetProjection(Projections.Count("Rule"));

                // Counts assignment rows that reference this rule; a rule that is still assigned
                // to any user or group cannot be deleted.
                int ruleUseCount = queryCheckRuleUse.UniqueResult<int>();
                if (ruleUseCount > 0)
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "DeleteAccessRules", "DeleteAccessRules_AccessRuleException_RuleIsAssigned",
                        objToDelete.Constrid);
                    throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                }

                // Only the status changes; the rule row itself stays and is written by the
                // session.
                objToDelete.Constrstatus = (int)cyravik.Contract.Common.dvConstraintStatus.DeleteTriggered;
                this.Session.Update(objToDelete);
            }
        }

        /// <summary>
        /// Builds one rights entry for every grid column except the "name" column, in column order,
        /// where each column's dataIndex holds a constraint id. For example, columns "name", "12"
        /// and "15" with a single assignment for rule 12 give that assignment plus a new entry
        /// {Group = userId, Rule = 15, Right = NoAccess}. Two or more assignments for the same rule
        /// throw.
        /// </summary>
        internal List<dtoGroupsandrules> GetRightsForUser(Usersessions activeUserSession, int userId, IList<RightsGridColumnDefinition> columns, IList<dtoGroupsandrules> assignments)
        {
            List<dtoGroupsandrules> rightsForUser = new List<dtoGroupsandrules>();

            int tmpConstrId = 0;
            foreach (RightsGridColumnDefinition col in columns)
            {
                // The "name" column has no rule behind it; every other dataIndex is parsed as an
                // integer constraint id.
                if (col.dataIndex != "name")
                {
                    tmpConstrId = Int32.Parse(col.dataIndex);
                    List<dtoGroupsandrules> resAss = assignments.Where(x => x.Rule == tmpConstrId).ToList();
                    // No stored assignment means the user has no rights on that rule, so a
                    // NoAccess placeholder is added instead of leaving the column out.
                    if (resAss.Count == 0)
                    {
                        rightsForUser.Add(new dtoGroupsandrules()
                        {
                            Group = userId,
                            Rule = Int32.Parse(col.dataIndex),
                            Right = (int)AccessPermission.NoAccess
                        });
                    }
                    else if (resAss.Count == 1)
                    {
                        rightsForUser.Add(resAss[0]);
                    }
                    else 
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(activeUserSession, "GetRightsForUser", "GetRightsForUser_AccessRuleException_MultipleAssignmentsFound", activeUserSession.Userloginname, col.header);
                        throw new AccessRuleException(activeUserSession.Userloginname, errMsg);
                    }
                }
            }

            return rightsForUser;
        }

        /// <summary>
        /// Builds an HQL query over assignments of type "R" rules in the caller's system. The
        /// constraint-id filter wins over the object-type filter, while the group filter can be
        /// combined with either. The object-type filter uses the assignment's own Objecttype copy,
        /// which SetAccessRuleAssignments keeps equal to the rule's object type.
        /// </summary>
        internal IList<Groupsandrules> GetAccessRuleAssignments(LocalAdmin_GetAccessRuleAssignments request)
        {
            // UPPER with LIKE and no wildcards is a case-insensitive equality with "R".
            string query = "FROM Groupsandrules g WHERE UPPER(g.Rule.Constrainttype) LIKE 'R' AND g.Rule.Systemreference = :sysref";
            if (request.FilterByConstrId > 0)
            {
                query += " AND g.Rule.Constrid = :constrid";
            }
            else if (request.FilterByObjectTypeId > 0)
            {
                query += " AND g.Objecttype = :ot";
            }

            // The group filter is added independently of the rule filters above.
            if (request.FilterByGroupId > 0)
            {
                query += " AND g.Group = :group";
            }

            // Parameters are bound under the same conditions that added their clauses; the two
            // if-chains must stay in step, or the query would hold a parameter with no value or
            // get one it lacks.
            IQuery hq = this.Session.CreateQuery(query);
            hq.SetInt32("sysref", this.ValidatedRequestContext.SystemReferenceId);
            if (request.FilterByConstrId > 0)
            {
                hq.SetInt32("constrid", request.FilterByConstrId);
            }
            else if (request.FilterByObjectTypeId > 0)
            {
                hq.SetInt32("ot", request.FilterByObjectTypeId);
            }

            if (request.FilterByGroupId > 0)
            {
                hq.SetInt32("group", request.FilterByGroupId);
            }

            IList<Groupsandrules> grandrulesList = hq.List<Groupsandrules>();

            return grandrulesList;
        }

        internal List<Groupsandrules> SetAccessRuleAssignments(List<Groupsandrules> assignments)
        {
            // A null list returns null, and an empty list returns an empty list without touching
            // the cache.
            if (assignments == null)
                return null;

            List<Groupsandrules> workingList = new List<Groupsandrules>();

            foreach (Groupsandrules ass in assignments)
            {
                // Evict detaches the incoming object from the session, if it is tracked, before
                // the stored row with the same group and rule is looked up and changed.
                this.Session.Evict(ass);
                // Assignments are keyed by group id plus constraint id; a missing pair creates a
                // new row, a found pair is updated in place.
                Groupsandrules persistentAss = FindGroupsAndRules(ass.Group, ass.Rule.Constrid);
                if (persistentAss == null)
                {
                    // The rule must exist, belong to the caller's system and be of type "R" before
                    // it can be assigned.
                    Constr cons = this.Session.Get<Constr>(ass.Rule.Constrid);
                    if (cons == null || cons.Systemreference != this.ValidatedRequestContext.SystemReferenceId)
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRuleAssignments", "SetAccessRuleAssignments_AccessRuleException_AccessRuleNotFound");
                        throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                    }
                    if (String.IsNullOrEmpty(cons.Constrainttype) || cons.Constrainttype.ToUpper() != "R")
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRuleAssignments", "SetAccessRuleAssignments_AccessRuleException_WrongQueryType",
                            cons.Constrainttype);
                        throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                    }

                    // The target must be a user or group object that is not deleted and belongs to
                    // the caller's system.
                    Objects group = this.Session.Get<Objects>(ass.Group);
                    if (group == null || (group.Objecttype != (int)dvObjectType.User && group.Objecttype != (int)dvObjectType.Group) || group.Deleteflag > (int)dvDeleteFlag.NOTDELETED
                        || group.Systemreference != this.ValidatedRequestContext.SystemReferenceId)
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRuleAssignments", "SetAccessRuleAssignments_AccessRuleException_UserOrGroupNotFound",
                            ass.Group);
                        throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                    }

                    // The AccessRights constructor serves only as a validator: any exception it
                    // throws for the given Right value is turned into an InvalidAccessRight error,
                    // and the object is discarded.
                    try
                    {
                        var x = new AccessRights(ass.Right);
                    }
                    catch
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRuleAssignments", "SetAccessRuleAssignments_AccessRuleException_InvalidAccessRight",
                            ass.Right);
                        throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                    }

                    // The new row copies the rule's Objecttype, so object-type filtering of
                    // assignments works without joining the rule.
                    persistentAss = new Groupsandrules() { Group = ass.Group, Right = ass.Right, Objecttype = cons.Objecttype, Rule = cons };
                    this.Session.Save(persistentAss);
                }
                else
                {
                    // Only the right, the rule reference and the copied object type change on an
                    // existing row; the group stays as found.
                    persistentAss.Right = ass.Right;

                    // also load new constr (assignments with new constr ids are sent to the server
                    // although they only override old constr ids, so when the session is closed, the new constrid will not be found in the db)
                    Constr latestConstr = this.Session.Get<Constr>(ass.Rule.Constrid);
                    if (latestConstr == null || latestConstr.Systemreference != this.ValidatedRequestContext.SystemReferenceId)
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRuleAssignments", "SetAccessRuleAssignments_AccessRuleException_AccessRuleNotFound");
                        throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                    }
                    if (String.IsNullOrEmpty(latestConstr.Constrainttype) || latestConstr.Constrainttype.ToUpper() != "R")
                    {
                        cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetAccessRuleAssignments", "SetAccessRuleAssignments_AccessRuleException_WrongQueryType",
                            latestConstr.Constrainttype);
                        throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                    }
                    // The row is pointed at the freshly loaded rule, not at the incoming one, so
                    // the persistent row keeps a session-attached rule.
                    persistentAss.Rule = latestConstr;

                    // maintain objecttype-field for reports (TSCLV-341)
                    persistentAss.Objecttype = latestConstr.Objecttype;

                    this.Session.Update(persistentAss);
                }

                // update all constraints of the objects with hash based user rule in the query, TSCLV-339
                HashUserRuleHelper hashQueryConverter = new HashUserRuleHelper(this.Session);
                // When HashUserRuleHelper recognises the assigned rule, its status is reset to
                // Normal.
                if (hashQueryConverter.IsHashUserRule(persistentAss.Rule))
                {
                    Constr rule = persistentAss.Rule;
                    rule.Constrstatus = (int)cyravik.Contract.Common.dvConstraintStatus.Normal;
                    this.Session.Update(rule);
                }

                workingList.Add(persistentAss);
            }

            // The cache is signalled once after all items are processed; if any item throws, this
            // line is not reached.
            ClearSecurityCache();

            return workingList;
        }

        /// <summary>
        /// Returns the single assignment for a group and constraint id, or null when none exists;
        /// UniqueResult throws if the query finds more than one row.
        /// </summary>
        private Groupsandrules FindGroupsAndRules(int groupId, int constrId)
        {
            IQuery q = this.Session.CreateQuery("FROM Groupsandrules g WHERE g.Group = :group AND g.Rule.Constrid = :constrid")
                .SetInt32("group", groupId)
                .SetInt32("constrid", constrId);

            return q.UniqueResult<Groupsandrules>();
        }
        /// <summary>
        /// Deletes the stored rows matching each incoming group and constraint id pair. Pairs with
        /// no stored row are skipped, so repeating a request does no harm, and null input returns
        /// at once.
        /// </summary>
        internal void DeleteAccessRuleAssignments(List<Groupsandrules> assignments)
        {
            if (assignments == null)
                return;

            foreach (Groupsandrules ass in assignments)
            {
                Groupsandrules persistentAss = FindGroupsAndRules(ass.Group, ass.Rule.Constrid);
                if (persistentAss == null)
                {
                    // already deleted, do nothing
                    continue;
                }

                // The group is checked from the incoming id, the rule's system from the stored
                // row; either failure stops the call.
                Objects group = this.Session.Get<Objects>(ass.Group);
                if (group == null || (group.Objecttype != (int)dvObjectType.User && group.Objecttype != (int)dvObjectType.Group) || group.Deleteflag > (int)dvDeleteFlag.NOTDELETED
                    || group.Systemreference != this.ValidatedRequestContext.SystemReferenceId)
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteAccessRuleAssignments", "DeleteAccessRuleAssignments_AccessRuleException_UserOrGroupNotFound",
                        ass.Group);
                    throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                }
                if (persistentAss.Rule.Systemreference != this.ValidatedRequestContext.SystemReferenceId)
                {
                    cyravik.Contract.Common.LocalizedServerMessage errMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteAccessRuleAssignments", "DeleteAccessRuleAssignments_AccessRuleException_WrongSystemReference");
                    throw new AccessRuleException(this.ActiveUserSession.Userloginname, errMsg);
                }
                // update all constraints of the objects with hash based user rule in the query, TSCLV-339
                HashUserRuleHelper hashQueryConverter = new HashUserRuleHelper(this.Session);
                // The rule's status is reset in the same way as when an assignment is saved.
                if (hashQueryConverter.IsHashUserRule(persistentAss.Rule))
                {
                    Constr rule = persistentAss.Rule;
                    rule.Constrstatus = (int)cyravik.Contract.Common.dvConstraintStatus.Normal;
                    this.Session.Update(rule);
                }
                // Unlike rules, assignments are removed from the database, not marked.
                this.Session.Delete(persistentAss);
            }

            // As with saving, the cache is signalled once after the loop and only if no item
            // threw.
            ClearSecurityCache();
        }
        /// <summary>
        /// Static so it can be called without a business context; it signals the change monitor
        /// with the security cache region key.
        /// </summary>
        internal static void ClearSecurityCache()
        {
            CacheSignaledChangeMonitor.Signal("CACHEREGION_SECURITY");
        }
    }
}
