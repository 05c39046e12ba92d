using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.Security
{
    /// <summary>
    /// Access rights of the active user on objects, from the access rules assigned to the user and
    /// the user's groups.
    /// </summary>
    /// <remarks>
    /// An object carries ACL rows (Aclsecurity): a row with a rule (Secrule) says the object meets
    /// that access rule, a row without a rule grants Secright to the user or group in Secuser. The
    /// rules reach a user through its grants (Groupsandrules, right per user/group, rule and object
    /// type). A right of 0 denies: rights are merged with AccessRights.MergeWith, where 0 wins.
    /// Only ACL rows valid at this moment (Validfrom..Validto) count.
    /// </remarks>
    internal class RuleBasedSecurity : BusinessBase
    {
        internal RuleBasedSecurity(BusinessContext context) : base(context)
        {
        }

        /// <summary>
        /// Key of the rule dictionaries: one access rule for one object type.
        /// </summary>
        internal class RuleAndObjecttypeIdentifier
        {
            internal RuleAndObjecttypeIdentifier(int constrid, int objecttypeid)
            {
                Constrid = constrid;
                Objecttypeid = objecttypeid;
            }

            public int Constrid { get; }

            public int Objecttypeid { get; }

            public override bool Equals(object obj)
            {
                var other = obj as RuleAndObjecttypeIdentifier;
                return other != null && other.Constrid == Constrid && other.Objecttypeid == Objecttypeid;
            }

            public override int GetHashCode()
            {
                return cyravik.Data.HashCodeHelper.Combine(Constrid, Objecttypeid);
            }
        }

        /// <summary>
        /// The user and every group of the active session.
        /// </summary>
        private List<int> UserAndGroupIds
        {
            get
            {
                var ids = ActiveUserSession.AllUserAndGroupIds;
                if (ids == null || ids.Count == 0)
                    ids = new List<int>() { ActiveUserSession.User };
                return ids;
            }
        }

        /// <summary>
        /// All access rules granted to the user and its groups for the given object types (every
        /// type when null), with the merged right per rule and object type. Denying grants (right
        /// 0) are included with AccessRight 0.
        /// </summary>
        private Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement> GetGrantedRules(IEnumerable<int> objectTypes)
        {
            var all = GetAllGrantedRules();
            if (objectTypes == null)
                return new Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement>(all);

            var types = new HashSet<int>(objectTypes);
            return all.Where(x => types.Contains(x.Key.Objecttypeid)).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// The user's access criterions of its system over all object types, kept in the security
        /// cache (cleared when grants change) per user.
        /// </summary>
        private Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement> GetAllGrantedRules()
        {
            int systemReference = ValidatedRequestContext != null ? ValidatedRequestContext.SystemReferenceId : 0;
            string cacheKey = ConstValues.CACHEITEM_ACCESSCRITERIONS_FOR_USER(ActiveUserSession.User);
            var cached = CacheHelper.Get<Tuple<int, Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement>>>(cacheKey, ConstValues.CACHEREGION_SECURITY);
            if (cached != null && cached.Item1 == systemReference)
                return cached.Item2;

            var result = new Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement>();

            string query = "FROM Groupsandrules g WHERE g.Group IN (:groups) AND UPPER(g.Rule.Constrainttype) IN ('R', 'H', 'E')";
            if (systemReference > 0)
            {
                query += " AND g.Rule.Systemreference = :sysref";
            }
            IQuery hq = Session.CreateQuery(query).SetParameterList("groups", UserAndGroupIds);
            if (systemReference > 0)
                hq.SetInt32("sysref", systemReference);

            foreach (Groupsandrules grant in hq.List<Groupsandrules>())
            {
                // Rules whose deletion has been triggered grant nothing any more.
                if (grant.Rule.Constrstatus == (int)dvConstraintStatus.DeleteTriggered)
                    continue;

                var key = new RuleAndObjecttypeIdentifier(grant.Rule.Constrid, grant.Objecttype);
                RuleAccessRightElement element;
                if (result.TryGetValue(key, out element))
                {
                    element.AccessRight = (int)new AccessRights(element.AccessRight).MergeWith(grant.Right).AccessRight;
                }
                else
                {
                    result[key] = new RuleAccessRightElement()
                    {
                        AccessRight = (int)new AccessRights(grant.Right).AccessRight,
                        ObjectTypeId = grant.Objecttype,
                        Constr = StaticObjects.AutoMapperInstance.Map<Constr, dtoConstr>(grant.Rule)
                    };
                }
            }

            CacheHelper.Set(cacheKey, Tuple.Create(systemReference, result), ConstValues.SecurityCacheItemPolicy, ConstValues.CACHEREGION_SECURITY);
            return result;
        }

        /// <summary>
        /// Every rule granted to the user for the given object types, denying ones included.
        /// </summary>
        internal Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement> GetAccessRuleDictForQueryTypes(IEnumerable<int> objectTypes)
        {
            return GetGrantedRules(objectTypes);
        }

        /// <summary>
        /// The granted rules for the given object types whose right holds at least the required
        /// rights.
        /// </summary>
        internal Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement> GetAccessRuleDictForQueryTypesAndRequiredRights(IEnumerable<int> objectTypes, AccessRights requiredRights)
        {
            return GetGrantedRules(objectTypes)
                .Where(x => x.Value.AccessRight > 0 && new AccessRights(x.Value.AccessRight).HasAtLeast(requiredRights))
                .ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// The rules that deny the user objects of the given types, keyed by rule id.
        /// </summary>
        internal Dictionary<int, RuleAccessRightElement> GetDenyRuleDictForQueryTypes(IEnumerable<int> objectTypes)
        {
            var result = new Dictionary<int, RuleAccessRightElement>();
            foreach (var entry in GetGrantedRules(objectTypes).Where(x => x.Value.AccessRight == 0))
            {
                result[entry.Key.Constrid] = entry.Value;
            }
            return result;
        }

        /// <summary>
        /// Every rule granted to the user over all object types. AccessRight 0 marks a denying rule.
        /// </summary>
        internal List<RuleAccessRightElement> GetUserAccessCriterions()
        {
            return GetGrantedRules(null).Values.ToList();
        }

        /// <summary>
        /// The ACL rows of the objects that are valid now and concern the user: rows of the given
        /// rules and rows without a rule for the user or its groups.
        /// </summary>
        private IList<Aclsecurity> GetValidAclRows(IList<int> objectIds, IList<int> ruleIds)
        {
            var now = DateTime.Now;
            var userRows = Restrictions.And(Restrictions.In("Secuser", UserAndGroupIds), Restrictions.Eq("Secrule", 0));
            ICriterion concern = ruleIds.Count > 0
                ? (ICriterion)Restrictions.Or(Restrictions.In("Secrule", ruleIds.ToList()), userRows)
                : userRows;

            return Session.CreateCriteria<Aclsecurity>()
                .Add(Restrictions.In("Secobject", objectIds.ToList()))
                .Add(Restrictions.Le("Validfrom", now))
                .Add(Restrictions.Ge("Validto", now))
                .Add(concern)
                .List<Aclsecurity>();
        }

        /// <summary>
        /// Merges the rights of the ACL rows of one object: rule rows give the right of the rule's
        /// grant, user rows their own right; a denying row (right 0) leaves no access. No row leaves
        /// no access.
        /// </summary>
        private static AccessRights MergeAclRights(IEnumerable<Aclsecurity> rows, int objecttype, Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement> rules)
        {
            AccessRights rights = null;
            foreach (Aclsecurity acl in rows)
            {
                int right;
                if (acl.Secrule > 0)
                {
                    RuleAccessRightElement rule;
                    if (!rules.TryGetValue(new RuleAndObjecttypeIdentifier(acl.Secrule, objecttype), out rule))
                        continue;
                    right = rule.AccessRight;
                }
                else if (acl.Secuser > 0)
                {
                    right = acl.Secright;
                }
                else
                {
                    continue;
                }

                rights = rights == null ? new AccessRights(right) : rights.MergeWith(right);
            }
            return rights ?? new AccessRights();
        }

        /// <summary>
        /// The rights of the active user on one object. The object is returned in obj (null when it
        /// does not exist, with no access) carrying these rights in AccessRight. Outside the user
        /// context (import) every right is given.
        /// </summary>
        internal AccessRights GetAccessRightsForObject(int objectId, out Objects obj)
        {
            obj = Session.Get<Objects>(objectId);
            if (obj == null)
                return new AccessRights();

            AccessRights rights;
            if (ActiveUserSession.CurrentExecutionContext != ExecutionContext.UserContext)
            {
                rights = AccessRights.CreateFullAccessRights();
            }
            else
            {
                var rules = GetGrantedRules(new[] { obj.Objecttype });
                var rows = GetValidAclRows(new List<int>() { objectId }, rules.Keys.Select(x => x.Constrid).Distinct().ToList());
                rights = MergeAclRights(rows, obj.Objecttype, rules);
            }
            obj.AccessRight = (int)rights.AccessRight;
            return rights;
        }

        /// <summary>
        /// Runs the criteria (root alias "obj") for objects of the given types in the caller's
        /// system (overrideSystemreference when above 0) that the user may reach with at least
        /// minimumRights, sorted and paged (pageSize 0: all rows, pageNumber from 0). Each returned
        /// object carries the user's rights in AccessRight. totalItemCount is the count of all
        /// matching rows when calculateTotalItemCount is set, otherwise the count of the rows
        /// returned.
        /// </summary>
        internal IList<Objects> GetResultSetForCriteria(int[] objectTypes, DetachedCriteria criteria, AccessRights minimumRights, IList<dvSort> sortConditions,
            int pageSize, int pageNumber, bool calculateTotalItemCount, out int totalItemCount, int overrideSystemreference = 0)
        {
            if (minimumRights == null)
                minimumRights = new AccessRights();

            if (objectTypes == null || objectTypes.Length == 0)
            {
                totalItemCount = 0;
                return new List<Objects>();
            }

            // The caller's criteria stay as they are; the restrictions go on a copy.
            criteria = CriteriaTransformer.Clone(criteria);
            criteria.Add(Restrictions.In("obj.Objecttype", objectTypes));

            int systemReference = overrideSystemreference > 0 ? overrideSystemreference
                : (ValidatedRequestContext != null ? ValidatedRequestContext.SystemReferenceId : 0);
            if (systemReference > 0)
            {
                criteria.Add(Restrictions.Eq("obj.Systemreference", systemReference));
            }

            bool userContext = ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext;
            Dictionary<RuleAndObjecttypeIdentifier, RuleAccessRightElement> allRules = null;
            if (userContext)
            {
                allRules = GetGrantedRules(objectTypes);
                var allowedRuleIds = allRules.Where(x => x.Value.AccessRight > 0 && new AccessRights(x.Value.AccessRight).HasAtLeast(minimumRights))
                    .Select(x => x.Key.Constrid).Distinct().ToList();
                var denyRuleIds = allRules.Where(x => x.Value.AccessRight == 0).Select(x => x.Key.Constrid).Distinct().ToList();
                int required = (int)minimumRights.AccessRight;
                var now = DateTime.Now;

                // An object is reached through a rule row of an allowed rule or through a user row
                // holding the required rights, and is not reached when a denying row exists.
                var userAllowRow = Restrictions.Conjunction()
                    .Add(Restrictions.In("acl.Secuser", UserAndGroupIds))
                    .Add(Restrictions.Eq("acl.Secrule", 0))
                    .Add(Restrictions.Gt("acl.Secright", 0))
                    .Add(Expression.Sql("({alias}.secright & ?) = ?", new object[] { required, required }, new NHibernate.Type.IType[] { NHibernateUtil.Int32, NHibernateUtil.Int32 }));
                ICriterion allowRow = allowedRuleIds.Count > 0
                    ? (ICriterion)Restrictions.Or(Restrictions.In("acl.Secrule", allowedRuleIds), userAllowRow)
                    : userAllowRow;
                var allowed = DetachedCriteria.For<Aclsecurity>("acl")
                    .Add(Restrictions.EqProperty("acl.Secobject", "obj.Objectid"))
                    .Add(Restrictions.Le("acl.Validfrom", now))
                    .Add(Restrictions.Ge("acl.Validto", now))
                    .Add(allowRow)
                    .SetProjection(Projections.Property("acl.Secobject"));
                criteria.Add(Subqueries.Exists(allowed));

                var userDenyRow = Restrictions.Conjunction()
                    .Add(Restrictions.In("acl2.Secuser", UserAndGroupIds))
                    .Add(Restrictions.Eq("acl2.Secrule", 0))
                    .Add(Restrictions.Eq("acl2.Secright", 0));
                ICriterion denyRow = denyRuleIds.Count > 0
                    ? (ICriterion)Restrictions.Or(Restrictions.In("acl2.Secrule", denyRuleIds), userDenyRow)
                    : userDenyRow;
                var denied = DetachedCriteria.For<Aclsecurity>("acl2")
                    .Add(Restrictions.EqProperty("acl2.Secobject", "obj.Objectid"))
                    .Add(Restrictions.Le("acl2.Validfrom", now))
                    .Add(Restrictions.Ge("acl2.Validto", now))
                    .Add(denyRow)
                    .SetProjection(Projections.Property("acl2.Secobject"));
                criteria.Add(Subqueries.NotExists(denied));
            }

            if (calculateTotalItemCount)
            {
                ICriteria countCriteria = CriteriaTransformer.TransformToRowCount(criteria).GetExecutableCriteria(Session);
                totalItemCount = Convert.ToInt32(countCriteria.UniqueResult());
            }
            else
            {
                totalItemCount = 0;
            }

            ICriteria listCriteria = criteria.GetExecutableCriteria(Session);
            if (sortConditions != null)
            {
                foreach (dvSort sort in sortConditions)
                {
                    string property = sort.SortProperty.GetStringValue();
                    // Only fields of the object row itself can be sorted by here.
                    if (string.IsNullOrEmpty(property) || !property.StartsWith("obj.", StringComparison.Ordinal))
                        continue;
                    if (sort.SortOrder == dvSortOrder.Asc)
                        listCriteria.AddOrder(Order.Asc(property));
                    else if (sort.SortOrder == dvSortOrder.Desc)
                        listCriteria.AddOrder(Order.Desc(property));
                }
            }
            if (pageSize > 0)
            {
                listCriteria.SetFirstResult(pageNumber * pageSize).SetMaxResults(pageSize);
            }

            IList<Objects> resultList = listCriteria.List<Objects>();
            if (!calculateTotalItemCount)
                totalItemCount = resultList.Count;

            if (userContext)
            {
                var ruleIds = allRules.Keys.Select(x => x.Constrid).Distinct().ToList();
                foreach (var chunk in resultList.Select(x => x.Objectid).Distinct().ToList().Chunk(500))
                {
                    var rowsByObject = GetValidAclRows(chunk.ToList(), ruleIds).ToLookup(x => x.Secobject);
                    foreach (Objects o in resultList.Where(x => chunk.Contains(x.Objectid)))
                    {
                        o.AccessRight = (int)MergeAclRights(rowsByObject[o.Objectid], o.Objecttype, allRules).AccessRight;
                    }
                }
            }
            else
            {
                int full = (int)AccessRights.CreateFullAccessRights().AccessRight;
                foreach (Objects o in resultList)
                    o.AccessRight = full;
            }

            return resultList;
        }

        /// <summary>
        /// The object types the user may create below an object of the given type: the types whose
        /// allowed parent types name it (no allowed parent types: any parent) and for which the user
        /// holds a rule granting CreateNewObject.
        /// </summary>
        internal List<Objecttypes> GetAllowedSubTypes(int parentObjecttype, IList<Objecttypes> objectTypes)
        {
            var creatableTypes = GetGrantedRules(objectTypes.Select(x => x.Objecttypeid))
                .Where(x => x.Value.AccessRight > 0 && new AccessRights(x.Value.AccessRight).CreateNewObject)
                .Select(x => x.Key.Objecttypeid)
                .ToList();

            return objectTypes
                .Where(ot => IsAllowedParentType(ot, parentObjecttype) && creatableTypes.Contains(ot.Objecttypeid))
                .ToList();
        }

        /// <summary>
        /// True when the type lists the parent type among its allowed parent types (separated by
        /// comma or semicolon), or lists none.
        /// </summary>
        private static bool IsAllowedParentType(Objecttypes ot, int parentObjecttype)
        {
            if (string.IsNullOrEmpty(ot.Allowedparenttypes))
                return true;
            return ot.Allowedparenttypes.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(x => x.Trim() == parentObjecttype.ToString());
        }

        /// <summary>
        /// True when the user may create an object of the type below the parent object: the type
        /// is an allowed subtype of the parent's type (GetAllowedSubTypes) and the user sees the
        /// parent. On the top level (parent 0) a rule granting CreateNewObject on the type is
        /// enough. A missing parent throws ObjectNotFoundException.
        /// </summary>
        internal bool IsObjectCreationAllowed(int parentObjectId, int objecttype)
        {
            var type = Session.Get<Objecttypes>(objecttype);
            if (type == null)
                return false;

            if (parentObjectId <= 0)
            {
                return GetGrantedRules(new[] { objecttype })
                    .Any(x => x.Value.AccessRight > 0 && new AccessRights(x.Value.AccessRight).CreateNewObject);
            }

            Objects parent;
            AccessRights parentRights = GetAccessRightsForObject(parentObjectId, out parent);
            if (parent == null)
            {
                Throw<cyravik.Contract.Exceptions.ObjectNotFoundException>("IsObjectCreationAllowed", null, parentObjectId);
            }

            if (!GetAllowedSubTypes(parent.Objecttype, new List<Objecttypes>() { type }).Any())
                return false;

            return parentRights.ShowObjectEntry;
        }
    }
}
