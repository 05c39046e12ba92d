/*
 * Reads and writes extended access rules: Constr rows of type E bound to a user or group through
 * Groupsandrules rows, one row per object type and right, with Constrlookup rows listing each
 * rule's object types. GetExtendedAccessRules counts rules per user or group and can assemble them
 * into DTOs. SetExtendedAccessRule validates a request, creates or updates the rule, then
 * reconciles its lookup and assignment rows. DeleteExtendedRules marks rules with status 12, which
 * both queries then skip. Every path is limited to the active session's system reference, and both
 * write paths clear the shared security cache after their changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Security.Cryptography;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Criterion;
using cyravik.Contract;
using cyravik.Data;
using cyravik.Data.Dal;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Dto;
using cyravik.Contract.Common;
using LiteDB;
using cyravik.Services.Common;
using cyravik.Contract.Exceptions;
using cyravik.Services.Helper;
using System.Text.RegularExpressions;
using System.Runtime.Versioning;
using ServiceStack;
using ServiceStack.Text;

namespace cyravik.Services.Security
{
    internal class BusinessExtendedRuleSecurity : BusinessBase
    {
        internal BusinessExtendedRuleSecurity(BusinessContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Each filter applies only when its id is above zero, so 0 or a negative value means all
        /// users and groups, or all rules. RuleCountByUserOrGroup is always filled;
        /// RulesByUserOrGroup is only assigned when a list or details are requested.
        /// </summary>
        internal LocalAdmin_GetExtendedAccessRulesResponse GetExtendedAccessRules(int filterByUserId, bool retrieveRuleList, int filterByConstrId, bool retrieveRuleDetails)
        {
            var responseClass = new LocalAdmin_GetExtendedAccessRulesResponse();
            responseClass.RuleCountByUserOrGroup = new Dictionary<int, int>();
            
            Groupsandrules g = null;
            Constr c = null;
            // The query groups by Group and counts distinct rules, so a rule assigned to one user
            // for several object types counts once: rows (4, rule 9, type 1), (4, rule 9, type 2)
            // and (4, rule 11, type 1) give {4: 2}.
            var ruleCountQueryOver = Session.QueryOver<Groupsandrules>(() => g)
                .JoinAlias(() => g.Rule, () => c)
                .Where(Restrictions.And(
                Restrictions.Eq("c.Constrainttype", "E").IgnoreCase(),
                Restrictions.Eq("c.Systemreference", ActiveUserSession.Systemreference)))
                .And(Restrictions.Not(Restrictions.Eq("c.Constrstatus", 12)))
                .SelectList(list => list
                    .SelectGroup(p => p.Group)
                    .SelectCountDistinct(p => p.Rule));

            if (filterByUserId > 0)
            {
                ruleCountQueryOver.And(Restrictions.Eq("g.Group", filterByUserId));
            }
            if (filterByConstrId > 0)
            {
                ruleCountQueryOver.And(Restrictions.Eq("c.Constrid", filterByConstrId));
            }
            var ruleCountList = ruleCountQueryOver.List<object[]>();
            foreach (var temp in ruleCountList)
            {
                int userOrGroup = (int)temp[0];
                // Convert.ToInt32 accepts whatever integral type the count projection returns,
                // whereas a direct unboxing cast would need an exact int.
                int ruleCount = Convert.ToInt32(temp[1]);
                responseClass.RuleCountByUserOrGroup[userOrGroup] = ruleCount;
            }

            // The list query runs when either flag is set, so asking for details alone still
            // builds the full list.
            if (retrieveRuleList | retrieveRuleDetails)
            {
                responseClass.RulesByUserOrGroup = new Dictionary<int, IList<dvExtendedRule>>();

                var ruleCrit = Session.CreateCriteria<Groupsandrules>("g")
                    .CreateAlias("g.Rule", "c")
                    .Add(Restrictions.And(
                    Restrictions.Eq("c.Constrainttype", "E").IgnoreCase(),
                    Restrictions.Eq("c.Systemreference", ActiveUserSession.Systemreference)))
                    .Add(Restrictions.Not(Restrictions.Eq("c.Constrstatus", 12)))
                    .AddOrder(Order.Asc("g.Group"));

                if (filterByUserId > 0)
                {
                    ruleCrit.Add(Restrictions.Eq("g.Group", filterByUserId));
                }
                if (filterByConstrId > 0)
                {
                    ruleCrit.Add(Restrictions.Eq("c.Constrid", filterByConstrId));
                }
                var list = ruleCrit.List<Groupsandrules>();

                // Each Groupsandrules row is one (group, rule, object type, right), and rows that
                // share a group and a rule merge into one dvExtendedRule. For example, rows (4,
                // rule 9, type 1, R1) and (4, rule 9, type 2, R2) become a single rule 9 under key
                // 4 with two access-right entries.
                foreach (var groupAndRule in list)
                {
                    if (!responseClass.RulesByUserOrGroup.ContainsKey(groupAndRule.Group))
                    {
                        responseClass.RulesByUserOrGroup[groupAndRule.Group] = new List<dvExtendedRule>();
                    }
                    dvExtendedRule tempExtRule = responseClass.RulesByUserOrGroup[groupAndRule.Group].Where(x => x.RuleElement.Constrid == groupAndRule.Rule.Constrid).FirstOrDefault();
                    if (tempExtRule == null)
                    {
                        // The Constr is mapped to its DTO once, on the first row seen for that
                        // group and rule; later rows only add access-right entries.
                        tempExtRule = new dvExtendedRule() { 
                            RuleElement = StaticObjects.AutoMapperInstance.Map<Constr, dtoConstr>(groupAndRule.Rule), 
                            UserOrGroup = groupAndRule.Group, ObjectTypeAccessRightList = new List<dvExtendedRuleObjectTypeAccessRight>() };
                        responseClass.RulesByUserOrGroup[groupAndRule.Group].Add(tempExtRule);
                    }
                    tempExtRule.ObjectTypeAccessRightList.Add(new dvExtendedRuleObjectTypeAccessRight() 
                        { AssignedAccessRight = groupAndRule.Right, ObjectType = groupAndRule.Objecttype});
                    // Without details, the rule text is dropped from the mapped DTO; AutoMapper
                    // built a new object, so the entity in the session keeps its value.
                    if (retrieveRuleDetails == false) tempExtRule.RuleElement.Extendedconstr = null;
                }
                
            }
            return responseClass;
        }

        /// <summary>
        /// Works as an upsert: a Constrid above zero updates that rule, and otherwise a new rule is
        /// created. All checks run before the first Save or Update, so a rejected request writes
        /// nothing. These cover shape, system reference, the expression tree, object types, the
        /// target user or group and the existing rule.
        /// </summary>
        internal void SetExtendedAccessRule(dvExtendedRule extendedRule)
        {
            Objects fordinaryObject;
            Constr extRuleObject;
            IList<Groupsandrules> listToDelete;

            // A request is rejected unless it is a type-E rule with a name, an expression tree, at
            // least one object-type right and a nonzero target. A rule that carries Constritems is
            // also rejected.
            if (extendedRule == null 
                || extendedRule.RuleElement == null 
                || string.IsNullOrEmpty(extendedRule.RuleElement.Constrainttype) 
                || !extendedRule.RuleElement.Constrainttype.ToUpper().Equals("E")
                || string.IsNullOrEmpty(extendedRule.RuleElement.Constraintname)
                || extendedRule.RuleElement.Extendedconstr == null
                || extendedRule.ObjectTypeAccessRightList == null 
                || extendedRule.ObjectTypeAccessRightList.Count == 0
                || extendedRule.UserOrGroup == 0
                || extendedRule.RuleElement.Constritems != null)
            {
                LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "SetExtendedAccessRule_InvalidDataFormatException");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, tempMsg);
            }

            // Zero is replaced by the session's value, so only an explicitly different reference
            // fails the next check.
            if (extendedRule.RuleElement.Systemreference == 0) extendedRule.RuleElement.Systemreference = ActiveUserSession.Systemreference;

            if (extendedRule.RuleElement.Systemreference != ActiveUserSession.Systemreference)
            {
                LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "InvalidSystemReferenceException");
                throw new InvalidSystemReferenceException(ActiveUserSession.Userloginname, tempMsg);
            }

            ValidateExtendedRule(extendedRule.RuleElement.Extendedconstr);



            // Every listed object type must exist, and for each one a criterion is built from the
            // rule against a detached Objects query as a check before any write; nothing here
            // keeps the result.
            foreach (var aoTypeAccRight in extendedRule.ObjectTypeAccessRightList)
            {
                int ot = aoTypeAccRight.ObjectType;
                if (!Business.ObjectTypes.ObjectTypesDictionary.ContainsKey(ot))
                {
                    LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "ObjecttypeNotFoundException", ot);
                    throw new ObjecttypeNotFoundException(ActiveUserSession.Userloginname, tempMsg);
                }
                AccessRights ar = new AccessRights(aoTypeAccRight.AssignedAccessRight);
                DetachedCriteria critext = DetachedCriteria.For<Objects>("obj");
                Business.BackendExtendedConstraintReader.GetICriterionForExtendedRule(critext, ot, extendedRule.RuleElement.Extendedconstr);
            }
            // The target is an Objects row; it must belong to this system and have Objecttype and
            // Deleteflag no higher than 2.
            fordinaryObject = Session.Get<Objects>(extendedRule.UserOrGroup);
            if (fordinaryObject == null
                || fordinaryObject.Objecttype > 2
                || fordinaryObject.Deleteflag > 2
                || fordinaryObject.Systemreference != ActiveUserSession.Systemreference)
            {
                LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "SetExtendedAccessRule_InvalidUserException");
                throw new InvalidUserException(ActiveUserSession.Userloginname, tempMsg);
            }
            extRuleObject = null;
            listToDelete = null;
            // For an update, the loaded rule must still be type E, must not have status 12 and
            // must belong to this system. All of its Groupsandrules rows are loaded, for every
            // group, but later only the rows of the request's group are touched.
            if (extendedRule.RuleElement.Constrid > 0)
            {
                extRuleObject = Session.Get<Constr>(extendedRule.RuleElement.Constrid);
                if (extRuleObject == null
                    || !extRuleObject.Constrainttype.Equals("E", StringComparison.CurrentCultureIgnoreCase)
                    || extRuleObject.Constrstatus == 12)
                {
                    LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "SetExtendedAccessRule_InvalidDataFormatException");
                    throw new InvalidDataFormatException(ActiveUserSession.Userloginname, tempMsg);
                }
                if (extRuleObject.Systemreference != ActiveUserSession.Systemreference)
                {
                    LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "InvalidSystemReferenceException");
                    throw new InvalidSystemReferenceException(ActiveUserSession.Userloginname, tempMsg);
                }

                var extCrit = Session.CreateCriteria<Groupsandrules>()
                        .Add(Restrictions.Eq("Rule", (extRuleObject)));
                listToDelete = extCrit.List<Groupsandrules>();
            }
            if (extRuleObject == null)
            {
                // A new rule starts with status 1, a fresh Sectoken and creator fields, and
                // Extendedconstr is stored serialized as JSON in Complexconstrtext.
                extRuleObject = new Constr()
                {
                    Constraintname = extendedRule.RuleElement.Constraintname,
                    Constrainttype = "E",
                    Systemreference = ActiveUserSession.Systemreference,
                    Complexconstrtext = extendedRule.RuleElement.Extendedconstr.ToJson(),
                    IsHierarchic = extendedRule.RuleElement.IsHierarchic,
                    Objecttype = extendedRule.RuleElement.Objecttype,
                    Constrstatus = 1,
                    Sectoken = Guid.NewGuid(),
                    Datecreated = DateTime.Now,
                    Usercreated = ActiveUserSession.User,
                    Createdusername = ActiveUserSession.Userloginname,
                };
                Session.Save(extRuleObject);
            }
            else
            {
                // An update also resets the status to 1, issues a new Sectoken and records the
                // editor.
                extRuleObject.Constraintname = extendedRule.RuleElement.Constraintname;
                extRuleObject.Objecttype = 0;
                extRuleObject.Complexconstrtext = extendedRule.RuleElement.Extendedconstr.ToJson();
                extRuleObject.IsHierarchic = extendedRule.RuleElement.IsHierarchic;
                extRuleObject.Objecttype = extendedRule.RuleElement.Objecttype;
                extRuleObject.Constrstatus = 1;
                extRuleObject.Sectoken = Guid.NewGuid();
                extRuleObject.Dateedited = DateTime.Now;
                extRuleObject.Useredited = ActiveUserSession.User;
                extRuleObject.Editedusername = ActiveUserSession.Userloginname;
                Session.Update(extRuleObject);
            }
            // lookups collects the object types that already have a stored row, so the insert loop
            // below skips them.
            var lookups = new List<int>();
            var lookupCrit = Session.CreateCriteria<Constrlookup>()
                    .Add(Restrictions.Eq("Constr", (extRuleObject)));
            var listByConstrId = lookupCrit.List<Constrlookup>();
            // Reconciles the Constrlookup rows with the request: stored types {1, 5} and requested
            // types {5, 7} delete 1, keep 5 and insert 7.
            foreach (var existingLookup in listByConstrId)
            {
                dvExtendedRuleObjectTypeAccessRight newAOType = extendedRule.ObjectTypeAccessRightList
                    .Where(x => x.ObjectType == existingLookup.Objecttype).FirstOrDefault();
                if (newAOType != null)
                {
                    lookups.Add(newAOType.ObjectType);
                }
                else
                {
                    Session.Delete(existingLookup);
                }
            }

            foreach (var aoType in extendedRule.ObjectTypeAccessRightList)
            {
                if (lookups.Contains(aoType.ObjectType)) continue;
                var constrLookupItem = new Constrlookup()
                {
                    Constr = extRuleObject,
                    Objecttype = aoType.ObjectType,
                };
                Session.Save(constrLookupItem);
            }

            // The list is reset so the same skip logic can be reused for Groupsandrules rows.
            lookups = new List<int>();
            if (listToDelete != null)
            {
                // Rows of other users or groups on this rule are left alone. Kept rows get the new
                // right by changing the loaded entity, which NHibernate persists at flush through
                // dirty checking, without an explicit Update.
                foreach (var existingGroupsRulesItem in listToDelete)
                {
                    if (existingGroupsRulesItem.Group != extendedRule.UserOrGroup) continue;
                    dvExtendedRuleObjectTypeAccessRight newAOType = extendedRule.ObjectTypeAccessRightList
                        .Where(x => x.ObjectType == existingGroupsRulesItem.Objecttype).FirstOrDefault();
                    if (newAOType != null)
                    {
                        existingGroupsRulesItem.Right = newAOType.AssignedAccessRight;
                        lookups.Add(newAOType.ObjectType);

                    }
                    else
                    {
                        Session.Delete(existingGroupsRulesItem);
                    }
                }

            }

            // Assignments are inserted for requested types that have no kept row; for a new rule
            // listToDelete is null, so every requested type is inserted.
            foreach (var aoType in extendedRule.ObjectTypeAccessRightList)
            {
                if (lookups.Contains(aoType.ObjectType)) continue;
                var groupsRulesItem = new Groupsandrules()
                {
                    Group = extendedRule.UserOrGroup,
                    Right = aoType.AssignedAccessRight,
                    Objecttype = aoType.ObjectType,
                    Rule = extRuleObject,
                };
                Session.Save(groupsRulesItem);
            }

            // Clearing the shared cache makes later access checks read the changed rules instead
            // of cached ones.
            BusinessAccessRuleSecurity.ClearSecurityCache();
        }

        /// <summary>
        /// Comparison operators accepted in expression nodes; both &lt;&gt; and != are allowed.
        /// </summary>
        private static List<string> _validOperators = new List<string>() { "=", "<>", "!=", ">=", ">", "<=", "<" };

        /// <summary>
        /// Walks the rule tree recursively. An expression leaf needs a field, an allowed operator
        /// and a non-null Values list whose entries are all non-empty; an empty Values list passes.
        /// Any other element type is a combining node that needs at least two children, each
        /// validated the same way, so an AND with one child fails.
        /// </summary>
        private void ValidateExtendedRule(dvExtendedRuleElement c)
        {
            if (c.RuleElementType == dvExtendedRuleElementType.Expression)
            {
                if (string.IsNullOrEmpty(c.Field) || string.IsNullOrEmpty(c.Operator)
                    || !_validOperators.Contains(c.Operator) || c.Values == null)
                {
                    LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "SetExtendedAccessRule_AccessRuleException_FieldOperatorValue", c.Field, c.Operator, c.Values);
                    throw new AccessRuleException(ActiveUserSession.Userloginname, tempMsg);
                }
                foreach (var tempValue in c.Values)
                {
                    if (string.IsNullOrEmpty(tempValue))
                    {
                        LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "SetExtendedAccessRule_AccessRuleException_FieldOperatorValue", c.Field, c.Operator, tempValue);
                        throw new AccessRuleException(ActiveUserSession.Userloginname, tempMsg);
                    }
                }
            }
            else
            {
                if (c.SubItems == null || c.SubItems.Count < 2)
                {
                    LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "SetExtendedAccessRule_AccessRuleException_AND_OR_NoSubItems");
                    throw new AccessRuleException(ActiveUserSession.Userloginname, tempMsg);
                }
                foreach (var subItem in c.SubItems)
                {
                    ValidateExtendedRule(subItem);
                }
            }
        }

        /// <summary>
        /// Performs a soft delete: each rule gets status 12 instead of being removed, and its
        /// Groupsandrules and Constrlookup rows stay. A null list returns without clearing the
        /// cache, and rules that are already deleted are accepted and marked again. Processing
        /// stops at the first id that is missing, not type E or in another system; ids before it
        /// have already been marked in the session.
        /// </summary>
        internal void DeleteExtendedRules(List<int> constrIds)
        {
            if (constrIds == null) return;
            foreach (int delId in constrIds)
            {
                Constr deleteObj = Session.Get<Constr>(delId);
                if (deleteObj == null
                    || !deleteObj.Constrainttype.Equals("E", StringComparison.CurrentCultureIgnoreCase))
                {
                    LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteExtendedRules", "DeleteExtendedRules_AccessRuleException", delId);
                    throw new AccessRuleException(ActiveUserSession.Userloginname, tempMsg);
                }
                if (deleteObj.Systemreference != ActiveUserSession.Systemreference)
                {
                    LocalizedServerMessage tempMsg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetExtendedAccessRule", "InvalidSystemReferenceException");
                    throw new InvalidSystemReferenceException(ActiveUserSession.Userloginname, tempMsg);
                }
                deleteObj.Constrstatus = 12;
                Session.Update(deleteObj);
            }
            BusinessAccessRuleSecurity.ClearSecurityCache();
        }
    }
}
