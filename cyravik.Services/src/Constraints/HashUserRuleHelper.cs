/*
 * Keeps per-user copies of constraint rules in step with the objects those rules are assigned to,
 * where a rule's condition values contain a #USER. placeholder. The Check methods move affected
 * type R rules to status 1. MaterializeHashUserRule then expands a rule's assignments into a list
 * of type 1 objects and reconciles that list with the existing type H copies linked through
 * Baseconstr. It creates, rewrites or retires one copy per object, with the placeholder replaced
 * by that object's data. CheckAndResetBaseRule afterwards deletes a base rule in status 2 or 12
 * once no copies remain, or sets it to status 0 once every copy has status 0. All reads and writes
 * go through the NHibernate session passed in, and nothing here flushes or commits it.
 */
using cyravik.Data.Dal;
using cyravik.Services.Common;
using log4net;
using Newtonsoft.Json;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.Constraints
{
    /// <summary>
    /// Holds one session and one BusinessConnector for its whole lifetime, so an instance is tied
    /// to the session it was built with.
    /// </summary>
    internal class HashUserRuleHelper
    {
        /// <summary>
        /// Used for every query, Update, Save and Delete in this class; the caller controls
        /// flushing and transactions.
        /// </summary>
        ISession _session = null;
        BusinessConnector _businessConnector = null;
        ILog _log = LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// Built once in the constructor and handed only to the BusinessConnector, which this class
        /// uses for object relations and attribute definition lookups.
        /// </summary>
        Usersessions _dummyUserSession = null;

        internal HashUserRuleHelper(ISession session)
        {
            _session = session;

            // Context with Systemreference 0, IsAdmin 1 and an empty id list; it takes the UI
            // culture of the calling thread at construction time.
            _dummyUserSession = new Usersessions()
            {
                Systemreference = 0,
                Userloginname = "SYSTEM",
                IsAdmin = 1,
                UiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name,
                CurrentExecutionContext = ExecutionContext.DvImportContext,
                AllUserAndGroupIds = new List<int>()
            };
            _businessConnector = new BusinessConnector(session, _dummyUserSession);
        }

        /// <summary>
        /// Returns true only for a type R rule, compared case-insensitively, that has at least one
        /// item Value containing "#USER." in any letter case; for example "x*#user.OBJ.ID" counts.
        /// </summary>
        internal bool IsHashUserRule(Constr c)
        {
            bool isHashUserRule = false;

            if (c != null && c.Constrainttype.ToUpper() == "R" && c.Constritems != null)
            {
                foreach (var constrItem in c.Constritems)
                {
                    // A condition item with a null Value is skipped.
                    if (constrItem.Value != null && constrItem.Value.IndexOf("#USER.", System.StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        isHashUserRule = true;
                        break;
                    }
                }
            }

            return isHashUserRule;
        }

        /// <summary>
        /// Marks hash-user rules for maintenance when they are assigned to a type 1 object, to its
        /// parent object or to any object id returned by the relation lookup; other types are
        /// ignored. Parents and related objects are included because MaterializeHashUserRule
        /// expands a type 2 object into the type 1 objects that name it as Parentobject or are
        /// linked to it through Objectrelations.
        /// </summary>
        internal void CheckUserForAssignedHashUserRulesAndTriggerUpdate(Objects objUser)
        {
            if (objUser == null || objUser.Objecttype != 1)
                return;

            CheckObjectForAssignedHashUserRulesAndTriggerUpdate(objUser);

            // Get returns null when no object has this Parentobject id, and the next check skips
            // that case.
            Objects parentObject = _session.Get<Objects>(objUser.Parentobject);

            if (parentObject != null)
            {
                CheckObjectForAssignedHashUserRulesAndTriggerUpdate(parentObject);
            }

            var groupIds = _businessConnector.ObjectRelations.GetRelatingObjectIds(objUser.Objectid); // this gets user and group IDs         

            // Ids with no loaded object are skipped; no type check is made, so rules assigned to
            // any of these objects are marked.
            foreach (int groupId in groupIds)
            {
                var group = _session.Get<Objects>(groupId);

                if (group != null)
                {
                    CheckObjectForAssignedHashUserRulesAndTriggerUpdate(group);
                }
            }
        }

        /// <summary>
        /// Only the type 2 object itself is checked; unlike the type 1 path, no parent or related
        /// objects are visited.
        /// </summary>
        internal void CheckGroupForAssignedHashUserRulesAndTriggerUpdate(Objects objGroup)
        {
            if (objGroup == null || objGroup.Objecttype != 2)
                return;

            CheckObjectForAssignedHashUserRulesAndTriggerUpdate(objGroup);
        }

        /// <summary>
        /// Loads the assignments whose Group column is this object's id and whose rule is type R in
        /// any letter case, and moves each hash-user rule among them to status 1 with a fresh
        /// Sectoken and edit date. Rules already at status 1 are left alone, so repeated calls do
        /// not change their token or date again.
        /// </summary>
        private void CheckObjectForAssignedHashUserRulesAndTriggerUpdate(Objects o)
        {
            var c = _session.CreateCriteria<Groupsandrules>("g")
                .CreateAlias("Rule", "r")
                .Add(Restrictions.Eq("r.Constrainttype", "R").IgnoreCase())
                .Add(Restrictions.Eq("g.Group", o.Objectid));

            IList<Groupsandrules> groupAndRules = c.List<Groupsandrules>();

            foreach (Groupsandrules gr in groupAndRules)
            {
                Constr ruleBase = gr.Rule;

                if (IsHashUserRule(ruleBase) && ruleBase.Constrstatus != 1)
                {
                    ruleBase.Constrstatus = 1; // force maintenance
                    ruleBase.Sectoken = Guid.NewGuid();
                    ruleBase.Dateedited = DateTime.Now;
                    _session.Update(ruleBase);
                }
            }
        }

        /// <summary>
        /// Brings the type H copies of base rule c in line with the objects the rule is currently
        /// assigned to, in three passes. The first collects one maintenance element per target type
        /// 1 object. The second matches existing copies to those elements and drops the rest. The
        /// third creates or refreshes each element's copy. Nothing happens when c is null or is not
        /// a hash-user rule.
        /// </summary>
        internal void MaterializeHashUserRule(Constr c)
        {
            if (c == null || !IsHashUserRule(c))
                return;

            List<HashUserRuleMaintenanceElement> hashUserMaintenances = new List<HashUserRuleMaintenanceElement>();

            // Get all rule groups
            IList<Groupsandrules> groups = _session.CreateCriteria<Groupsandrules>()
                .Add(Restrictions.Eq("Rule", c))
                .List<Groupsandrules>();

            // An assignment contributes nothing when its object is missing or has Deleteflag above
            // 2; a type 1 object is a target itself and a type 2 object is expanded into type 1
            // objects.
            foreach (Groupsandrules grp in groups)
            {
                Objects obj = _session.Get<Objects>(grp.Group);

                if (obj == null || obj.Deleteflag > 2)
                {
                    // just ignore ... 
                }
                else if (obj.Objecttype == 1)
                {
                    // The first assignment that reaches an object wins, so its Right becomes the
                    // copy's AccessRight, and a later assignment for the same object, direct or
                    // through a type 2 object, is ignored. Objects are compared as instances; a
                    // session hands out one instance per loaded id.
                    if (!hashUserMaintenances.Exists(x => x.User == obj))
                    {
                        hashUserMaintenances.Add(new HashUserRuleMaintenanceElement() 
                        {
                            BaseConstr = c,
                            BaseGroupsandrules = grp,
                            AccessRight = grp.Right,
                            User = obj
                        });
                    }
                }
                else if (obj.Objecttype == 2)
                {
                    // get all users ...
                    DetachedCriteria dc = DetachedCriteria.For<Objectrelations>("objrel")
                        .Add(Restrictions.Eq("objrel.Sourceobject", obj))
                        .SetProjection(Projections.Property("objrel.Relatedobject.Objectid"));

                    // Selects type 1 objects that are either listed as Relatedobject of this
                    // object in Objectrelations or have it as Parentobject, restricted to c's
                    // Systemreference and to Deleteflag 2 or lower.
                    ICriteria cc = _session.CreateCriteria<Objects>()
                        .Add(Restrictions.Disjunction()
                            .Add(Subqueries.PropertyIn("Objectid", dc))
                                .Add(Restrictions.Eq("Parentobject", obj.Objectid)))                               
                                .Add(Restrictions.Eq("Objecttype", 1))
                                .Add(Restrictions.Eq("Systemreference", c.Systemreference))
                                .Add(Restrictions.Le("Deleteflag", 2));

                    IList<Objects> users = cc.List<Objects>();

                    foreach (Objects user in users)
                    {
                        // check if the user was already added ...
                        if (!hashUserMaintenances.Exists(x => x.User == user))
                        {
                            hashUserMaintenances.Add(new HashUserRuleMaintenanceElement()
                            {
                                BaseConstr = c,
                                BaseGroupsandrules = grp,
                                AccessRight = grp.Right,
                                User = user
                            });
                        }
                    }
                }
            }

            // find materialized rules
            ICriteria cMaterialized = _session.CreateCriteria<Groupsandrules>("g")
               .CreateAlias("Rule", "r")
               .Add(Restrictions.Eq("r.Constrainttype", "H").IgnoreCase())
               .Add(Restrictions.Eq("r.Baseconstr", c));

            // Each row is the assignment of an existing type H copy whose Baseconstr is c; its
            // Group holds the id of the object the copy was made for.
            IList<Groupsandrules> groupRules = cMaterialized.List<Groupsandrules>();

            // Tracks ids already matched, so only the first copy per object is kept and any
            // further copy for the same id is treated as a duplicate.
            List<int> foundUsers = new List<int>();

            foreach (Groupsandrules ggr in groupRules)
            {
                if (!foundUsers.Contains(ggr.Group))
                {
                    foundUsers.Add(ggr.Group);

                    // Matching is by id here. For example, a copy assigned to id 42 attaches to
                    // the element whose User.Objectid is 42, and that element then updates this
                    // copy instead of creating a new one.
                    HashUserRuleMaintenanceElement existingHashUserMaintenance = hashUserMaintenances.Where(x => x.User.Objectid == ggr.Group).FirstOrDefault();
                    if (existingHashUserMaintenance != null)
                    {
                        existingHashUserMaintenance.ExistingMaterializedRuleAssignment = ggr;
                    }
                    else
                    {
                        // this materialized rule is not needed anymore and can be deleted
                        Constr materializedRule = ggr.Rule;
                        // A copy whose object is no longer a target gets status 2 and loses its
                        // assignment row. The Constr row itself stays and still counts in
                        // CheckAndResetBaseRule's total for a deleted base rule.
                        materializedRule.Constrstatus = 2; // set status to DELETED
                        _session.Update(materializedRule);

                        _session.Delete(ggr);

                        _log.DebugFormat("#USER Maintenance: Deleted materialized user rule for base rule {0} (ID:{1}) and user ID {2}", c.Constraintname, c.Constrid, ggr.Group);
                    }
                }
                else
                {
                    // this materialized rule is a duplicate rule and can be deleted
                    Constr materializedRule = ggr.Rule;
                    // Same removal as above, applied to a second or later copy for an id that is
                    // already matched.
                    materializedRule.Constrstatus = 2; // set status to DELETED
                    _session.Update(materializedRule);

                    _session.Delete(ggr);

                    _log.DebugFormat("#USER Maintenance: Deleted DUPLICATE materialized user rule for base rule {0} (ID:{1}) and user ID {2}", c.Constraintname, c.Constrid, ggr.Group);
                }
            }

            // Runs only after every existing copy has been matched, so elements still without
            // ExistingMaterializedRuleAssignment are exactly the ones that need a new copy.
            foreach (HashUserRuleMaintenanceElement hm in hashUserMaintenances)
            {
                MaterializeHashUserRuleForUser(hm);
            }

        }

        /// <summary>
        /// Creates the copy for one element when it has no existing assignment. Otherwise it
        /// rebuilds the existing copy's items and writes them only if something differs. An empty
        /// or null item list leads to removal for an existing copy and to no copy at all for a new
        /// one.
        /// </summary>
        private void MaterializeHashUserRuleForUser(HashUserRuleMaintenanceElement hashUserMaintenance)
        {
            Groupsandrules materializedRuleAssignment = hashUserMaintenance.ExistingMaterializedRuleAssignment;
            Constr materializedRule = materializedRuleAssignment?.Rule;

            IList<Constritems> materializedConstritems = null;

            if (materializedRuleAssignment != null)
            {
                // check constritems
                bool hasChanged = BuildMaterializedConstritems(hashUserMaintenance, materializedRuleAssignment, materializedRule, out materializedConstritems);

                // With no difference in items or access right nothing is written, so an unchanged
                // copy keeps its status, token and edit data.
                if (hasChanged)
                {
                    // update rule (if empty, then delete)
                    if (materializedConstritems != null && materializedConstritems.Count > 0)
                    {
                        // update rule
                        materializedRule.Objecttype = hashUserMaintenance.BaseConstr.Objecttype;
                        // The target object is recorded as editor, and status 1 with a new
                        // Sectoken marks the copy as changed.
                        materializedRule.Dateedited = DateTime.Now;
                        materializedRule.Useredited = hashUserMaintenance.User.Objectid;
                        materializedRule.Editedusername = hashUserMaintenance.User.Name;

                        materializedRule.Sectoken = Guid.NewGuid();
                        materializedRule.Constrstatus = 1;

                        if (materializedRule.Constritems != null)
                        {
                            // The existing collection is emptied from the last index down and
                            // refilled in place, so the rule keeps the same collection object;
                            // going backwards keeps the remaining indexes valid during RemoveAt.
                            for (int i = materializedRule.Constritems.Count - 1; i >= 0; i--)
                            {
                                materializedRule.Constritems.RemoveAt(i);
                            }
                        }
                        else
                        {
                            materializedRule.Constritems = new List<Constritems>();
                        }

                        foreach (Constritems ci in materializedConstritems)
                        {
                            materializedRule.Constritems.Add(ci);
                            // Each item points back to its rule.
                            ci.Constr = materializedRule;
                        }

                        _session.Update(materializedRule);

                        // The assignment follows the rule's Objecttype and takes the element's
                        // AccessRight, which may have changed even when the items did not.
                        materializedRuleAssignment.Objecttype = materializedRule.Objecttype;
                        materializedRuleAssignment.Right = hashUserMaintenance.AccessRight;
                        _session.Update(materializedRuleAssignment);

                        _log.DebugFormat("#USER Maintenance: Updated materialized user rule for base rule {0} (ID:{1}) and user {2} (ID {3})",
                            hashUserMaintenance.BaseConstr.Constraintname, hashUserMaintenance.BaseConstr.Constrid, hashUserMaintenance.User.Name, hashUserMaintenance.User.Objectid);
                    }
                    else
                    {
                        // delete rule or set rule to deleted status
                        materializedRule.Constrstatus = 2; // set status to DELETED
                        // A rebuild that yields no items retires the copy by setting status 2 and
                        // removing its assignment row. This happens, for instance, when a
                        // placeholder cannot be resolved for this object.
                        _session.Update(materializedRule);

                        _session.Delete(materializedRuleAssignment); 
                        
                        _log.DebugFormat("#USER Maintenance: Deleted materialized user rule for base rule {0} (ID:{1}) and user {2} (ID {3})",
                            hashUserMaintenance.BaseConstr.Constraintname, hashUserMaintenance.BaseConstr.Constrid, hashUserMaintenance.User.Name, hashUserMaintenance.User.Objectid);
                    }
                }
            }
            else
            {
                // create materialized rule
                materializedRule = new Constr()
                    {
                        Baseconstr = hashUserMaintenance.BaseConstr,
                        Constraintname = hashUserMaintenance.BaseConstr.Constraintname,
                        Constrainttype = "H",
                        Constrstatus = 1,
                        Createdusername = hashUserMaintenance.User.Name,
                        Datecreated = DateTime.Now,
                        Usercreated = hashUserMaintenance.User.Objectid,
                        IsHierarchic = false,
                        Objecttype = hashUserMaintenance.BaseConstr.Objecttype,
                        Sectoken = Guid.NewGuid(),
                        Systemreference = hashUserMaintenance.BaseConstr.Systemreference,
                        Constritems = null // constr items will be added later
                    };

                // The assignment's Group is the target object's id, which is how
                // MaterializeHashUserRule finds this copy for that object on the next run.
                materializedRuleAssignment = new Groupsandrules()
                {
                    Group = hashUserMaintenance.User.Objectid,
                    Rule = materializedRule,
                    Right = hashUserMaintenance.AccessRight,
                    Objecttype = hashUserMaintenance.BaseConstr.Objecttype
                };

                // The return value is ignored here because, with no existing items, every built
                // item counts as changed anyway.
                BuildMaterializedConstritems(hashUserMaintenance, materializedRuleAssignment, materializedRule, out materializedConstritems);

                if (materializedConstritems != null && materializedConstritems.Count > 0)
                {
                    materializedRule.Constritems = materializedConstritems;
                    foreach (Constritems ci in materializedRule.Constritems)
                    {
                        ci.Constr = materializedRule;
                    }

                    // The rule is saved before the assignment that references it. When no items
                    // were built, neither is saved, and the next run again finds no copy for this
                    // object and tries to create one.
                    _session.Save(materializedRule);
                    _session.Save(materializedRuleAssignment);

                    _log.DebugFormat("#USER Maintenance: Created materialized user rule for base rule {0} (ID:{1}) and user {2} (ID {3})",
                        hashUserMaintenance.BaseConstr.Constraintname, hashUserMaintenance.BaseConstr.Constrid, hashUserMaintenance.User.Name, hashUserMaintenance.User.Objectid);
                }
                else
                {
                    _log.DebugFormat("#USER Maintenance: Skipping materialized user creation for base rule {0} (ID:{1}) and user {2} (ID {3})",
                       hashUserMaintenance.BaseConstr.Constraintname, hashUserMaintenance.BaseConstr.Constrid, hashUserMaintenance.User.Name, hashUserMaintenance.User.Objectid);

                }
            }
        }

        /// <summary>
        /// Returns true with a null list when a #USER property cannot be resolved. For example,
        /// "%#USER.OBJ.NAME%" for user "Smith" becomes "%Smith%". Here materializedRule.Constritems
        /// may be null for a new copy.
        /// </summary>
        private bool BuildMaterializedConstritems(HashUserRuleMaintenanceElement hashUserMaintenance, Groupsandrules materializedRuleAssignment, Constr materializedRule, out IList<Constritems> materializedConstritems)
        {
            bool hasChanged = false;
            // A base rule without items gives a null list and false, which leaves an existing copy
            // untouched and creates no new copy.
            if (hashUserMaintenance.BaseConstr == null || hashUserMaintenance.BaseConstr.Constritems == null || hashUserMaintenance.BaseConstr.Constritems.Count == 0)
            {
                materializedConstritems = null;
                return hasChanged;
            }

            materializedConstritems = new List<Constritems>();

            // Items are copied by index, with Position set to that index; values without a
            // placeholder are copied unchanged.
            for (int i = 0; i < hashUserMaintenance.BaseConstr.Constritems.Count; i++)
            {
                Constritems sourceItem = hashUserMaintenance.BaseConstr.Constritems[i];
                Constritems newItem = new Constritems()
                {
                    Andor = sourceItem.Andor,
                    Field = sourceItem.Field,
                    Operator = sourceItem.Operator,
                    Position = i
                };

                string autResolvedHashUserProperty = sourceItem.Value;


                if (!string.IsNullOrEmpty(autResolvedHashUserProperty) && autResolvedHashUserProperty.ToUpper().IndexOf("#USER.") >= 0)
                {
                    // Only the first placeholder in a value is resolved. Text before it becomes
                    // the prefix, and the rest from the first stop character after it becomes the
                    // suffix, copied unchanged. Example with Objectid 42: "x*#USER.OBJ.ID*" splits
                    // into prefix "x*", token "#USER.OBJ.ID" and suffix "*", and yields "x*42*".
                    int indexOfHashUserProperty = autResolvedHashUserProperty.IndexOf("#USER.", StringComparison.CurrentCultureIgnoreCase);
                    string propertyPrefix = string.Empty;

                    if (indexOfHashUserProperty > 0)
                    {
                        propertyPrefix = autResolvedHashUserProperty.Substring(0, indexOfHashUserProperty);
                        autResolvedHashUserProperty = autResolvedHashUserProperty.Substring(indexOfHashUserProperty);
                    }

                    // Searching from index 1 skips the token's own leading '#'; when none of the
                    // stop characters occurs, the whole rest is the token.
                    int indexOfPropertyEnd = autResolvedHashUserProperty.IndexOfAny(new char[] { '#', ',', ';', ' ', '*' }, 1);
                    string propertySuffix = string.Empty;

                    if (indexOfPropertyEnd > 0)
                    {
                        propertySuffix = autResolvedHashUserProperty.Substring(indexOfPropertyEnd);
                        autResolvedHashUserProperty = autResolvedHashUserProperty.Substring(0, indexOfPropertyEnd);
                    }

                    // Compared in upper case, the fixed names map to fields of the target object;
                    // any other name is looked up as an attribute definition.
                    switch (autResolvedHashUserProperty.ToUpper())
                    {
                        case "#USER.OBJ.ID":
                        case "#USER.OBJECTID":
                            autResolvedHashUserProperty = hashUserMaintenance.User.Objectid.ToString();
                            break;
                        case "#USER.OBJ.NAME":
                            autResolvedHashUserProperty = hashUserMaintenance.User.Name;
                            break;
                        case "#USER.OBJ.DESCRIPTION":
                            autResolvedHashUserProperty = hashUserMaintenance.User.Description;
                            break;
                        case "#USER.OBJ.MAILADDRESS":
                        case "#USER.OBJ.MAILFROM":
                            autResolvedHashUserProperty = hashUserMaintenance.User.Mailfrom;
                            break;
                        default:

                            // for generic fields
                            string autFieldname = autResolvedHashUserProperty.Substring(6);
                            // The name after the six-character "#USER." prefix, for example
                            // "FIELD1" from "#USER.FIELD1", is looked up among the definitions for
                            // the target object's type, and ExA is then read by that definition's
                            // id.
                            Objecttypedefinition otd = _businessConnector.ObjecttypeDefinition.GetObjectTypeDefinitionByName(hashUserMaintenance.User.Objecttype, autFieldname, true);

                            // If the type definition is not found, the properties do not match.
                            if (otd == null || !hashUserMaintenance.User.ExA.ContainsKey(otd.Objecttypedefinitionid))
                            {
                                materializedConstritems = null;
                                return true; // properties do not match 
                            }

                            // When the object's attribute for that definition is one of the six
                            // listed kinds and its Value is not null, that Value's ToString result
                            // replaces the token.
                            if (hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] is Extendedboolattributes && ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendedboolattributes)).Value != null)
                            {
                                autResolvedHashUserProperty = ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendedboolattributes)).Value.ToString();
                            }
                            if (hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] is Extendedcurrencyattributes && ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendedcurrencyattributes)).Value != null)
                            {
                                autResolvedHashUserProperty = ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendedcurrencyattributes)).Value.ToString();
                            }
                            if (hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] is Extendeddatetimeattributes && ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendeddatetimeattributes)).Value != null)
                            {
                                autResolvedHashUserProperty = ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendeddatetimeattributes)).Value.ToString();
                            }
                            if (hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] is Extendednumericattributes && ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendednumericattributes)).Value != null)
                            {
                                autResolvedHashUserProperty = ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendednumericattributes)).Value.ToString();
                            }
                            if (hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] is Extendedstringattributes && ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendedstringattributes)).Value != null)
                            {
                                autResolvedHashUserProperty = ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendedstringattributes)).Value.ToString();
                            }
                            if (hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] is Extendedtextattributes && ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendedtextattributes)).Value != null)
                            {
                                autResolvedHashUserProperty = ((Extendedattributes)(hashUserMaintenance.User.ExA[otd.Objecttypedefinitionid] as Extendedtextattributes)).Value.ToString();
                            }

                            break;
                    }

                    // An empty resolved value, such as a target object with no Description,
                    // discards the whole list and reports a change, so an existing copy is retired
                    // and no new one is made.
                    if (string.IsNullOrEmpty(autResolvedHashUserProperty))
                    {
                        materializedConstritems = null;
                        return true; // properties do not match 
                    }

                    newItem.Value = propertyPrefix + autResolvedHashUserProperty + propertySuffix;
                    materializedConstritems.Add(newItem);
                }
                else
                {
                    newItem.Value = autResolvedHashUserProperty;
                    materializedConstritems.Add(newItem);
                }

                // An item counts as changed when the existing copy has no item at index i or
                // differs there in Andor, Field, Operator or Value; Position is not compared. Once
                // true, the flag stays true while the loop finishes building the list.
                hasChanged = hasChanged || !(materializedRule.Constritems != null && materializedRule.Constritems.Count >= i + 1 &&
               materializedRule.Constritems[i].Andor == newItem.Andor && materializedRule.Constritems[i].Field == newItem.Field && materializedRule.Constritems[i].Operator == newItem.Operator &&
               materializedRule.Constritems[i].Value == newItem.Value);                
            }    
            
            // A change is also reported when the existing copy has more items than the new list,
            // for example 3 stored against 2 built, or when the access right differs from the
            // assignment's Right.
            hasChanged = hasChanged || (materializedRule.Constritems != null && materializedRule.Constritems.Count > 0 && materializedRule.Constritems.Count > materializedConstritems.Count);
            hasChanged = hasChanged || (hashUserMaintenance.AccessRight != materializedRuleAssignment.Right);

            return hasChanged;
        }

        /// <summary>
        /// Finishes a maintenance pass for a base rule. For status 2 or 12 it deletes the base rule
        /// only when no Constr of any status still names it as Baseconstr. Otherwise it sets the
        /// base rule to status 0 once no copy has a status other than 0; for example, copies at 0,
        /// 0 and 1 leave it unchanged.
        /// </summary>
        internal void CheckAndResetBaseRule(Constr baseConstr)
        {
            if (baseConstr.Constrstatus == 2 || baseConstr.Constrstatus == 12) // deleted
            {
                var c = _session.CreateCriteria<Constr>()
                    .Add(Restrictions.Eq("Baseconstr", baseConstr))
                    .SetProjection(Projections.Count(Projections.Id()));

                int remainingMaterializedRules = c.UniqueResult<int>();

                if (remainingMaterializedRules == 0)
                {
                    // delete base rule
                    _session.Delete(baseConstr);

                    _log.DebugFormat("#USER Maintenance: Deleted base rule {0} (ID:{1})", baseConstr.Constraintname, baseConstr.Constrid);
                }
            }
            else // active
            {
                var c = _session.CreateCriteria<Constr>()
                    .Add(Restrictions.Eq("Baseconstr", baseConstr))
                    .Add(Restrictions.Not(Restrictions.Eq("Constrstatus", 0)))
                    .SetProjection(Projections.Count(Projections.Id()));

                int remainingToBeMaintainedMaterializedRules = c.UniqueResult<int>();

                if (remainingToBeMaintainedMaterializedRules == 0)
                {
                    baseConstr.Constrstatus = 0;
                    _session.Update(baseConstr);

                    _log.DebugFormat("#USER Maintenance: Finished maintenance for base rule {0} (ID:{1})", baseConstr.Constraintname, baseConstr.Constrid);
                }
            }
        }
    }

    /// <summary>
    /// Working record for one target object of a base rule: the assignment that first reached the
    /// object, its access right, and the existing copy's assignment. That last value is null until
    /// a copy is matched, and it decides between create and update.
    /// </summary>
    public class HashUserRuleMaintenanceElement
    {
        public Constr BaseConstr { get; set; }
        public Groupsandrules BaseGroupsandrules { get; set; }
        public Objects User { get; set; }
        public int AccessRight { get; set; }

        public Groupsandrules ExistingMaterializedRuleAssignment { get; set; }
    }

}
