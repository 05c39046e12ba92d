/*
 * Serves browsing and object-metadata requests against the NHibernate session. List and tree
 * requests first work out a set of object type ids and sort conditions, then GetObjectsForRoot
 * counts and pages the rows of the dwadmin.getrootlevel database function, filters them by ACL
 * rules in a user context, and stamps each row with merged access rights. GetObject and
 * GetObjectsForPath load single objects through the rule-based security check and store the
 * resulting rights on the entity. GetObjectPropertyList turns an object into dvObjectProperty
 * entries: fixed fields first, then the type's extended definitions, with visibility and read-only
 * flags set by the request purpose and the stored rights. GetObjectFromPropertyList goes the other
 * way and builds or updates an Objects instance from such a list. The forbidden-type list read in
 * the constructor is used by both GetObject and GetObjectPropertyList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Browsing;
using cyravik.Data.Dal;
using cyravik.Services.ObjectFunctions;
using cyravik.Services.Helper;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;
using cyravik.Services.AuthenticationModule;
using cyravik.Contract;
using cyravik.Services.Common;
using cyravik.Services.History;
using cyravik.Services.Security;

namespace cyravik.Services.Browsing {
    /// <summary>
    /// Business logic for all "Browsing" relevant 
    /// data operations.
    /// </summary>
    internal class BusinessBrowsing : BusinessBase {

        /// <summary>
        /// Ids of the object types named by the ForbiddenObjecttypes restriction. It stays null
        /// when that restriction key is absent at construction. GetObject treats null as no
        /// restriction. GetObjectPropertyList re-checks the same static key before it calls
        /// Contains on this sequence.
        /// </summary>
        System.Collections.Generic.IEnumerable<int> _restrictedOtList = null;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="context">
        /// Standard constructor.
        /// </param>
        internal BusinessBrowsing(BusinessContext context)
            : base(context) {
            // The restriction value is a comma-separated id list, so "7,12" yields 7 and 12.
            // Select is deferred, so the string is split and parsed again on every enumeration,
            // for example on each Contains call in GetObject and GetObjectPropertyList. Any parse
            // exception is raised there, not in this constructor.
            if (cyravik.Services.Common.StaticObjects.Restrictions.ContainsKey("ForbiddenObjecttypes")) {
                _restrictedOtList = (cyravik.Services.Common.StaticObjects.Restrictions["ForbiddenObjecttypes"].RestrictionValue ?? "").Split(',').Select(int.Parse);
            }
        }
        /// <summary>
        /// Indicates that the data which the API client 
        /// will get must be treated as "read only" or not
        /// </summary>
        internal bool IsReadOnly { get; set; }
        /// <summary>
        /// Provides the corresponding SQL string with parameters
        /// </summary>
        private string GetRootLevel_SqlString {
            get {
                // Row query over what dwadmin.getrootlevel returns for the root id. {obj.*} and
                // {obj} are NHibernate native-SQL alias placeholders that AddEntity("obj",
                // typeof(Objects)) expands into the mapped columns, which is why this text needs
                // that alias and the count text does not. The WHERE clause is left open, and every
                // appendix below starts with AND so it can be concatenated after it.
                return @"SELECT {obj.*} FROM dwadmin.getrootlevel(:root) {obj} 
                        WHERE obj.deleteflag<=:deleteFlag 
                        AND obj.objecttype IN (:otlist)";
            }
        }
        /// <summary>
        /// Provides the corresponding SQL string with parameters
        /// </summary>
        private string GetRootLevelCount_SqlString {
            get {
                // Count twin of the row query, with the same function and the same deleteflag and
                // objecttype filters. GetObjectsForRoot appends the same fragments in the same
                // order, so the totalItemCount it reports describes exactly the set that the paged
                // row query slices.
                return @"SELECT COUNT(*) FROM dwadmin.getrootlevel(:root) 
                        WHERE deleteflag<=:deleteFlag
                        AND objecttype IN (:otlist)";
            }
        }
        /// <summary>
        /// Provides the corresponding SQL string with parameters
        /// </summary>
        private string GetRootLevel_SystemreferenceAppendix_SqlString {
            get {
                // Appended only when browsing root 0. It limits rows to the validated request's
                // system reference, and both queries then also bind :systemreference.
                return @" AND systemreference=:systemreference";
            }
        }
        /// <summary>
        /// Provides the corresponding SQL string with parameters
        /// </summary>
        private string GetRootLevel_RuleAppendix_SqlString {
            get {
                // Security filter used in user context. An object passes when an ACL row grants it
                // through one of :secrules, or when a rule-less row (secrule 0) for one of the
                // caller's user or group ids has bit 1 of secright set. It is dropped again if any
                // row names a rule from :denyrules, or if a rule-less row for those ids has
                // secright exactly 0. All three lists are bound as IN lists, so each must hold at
                // least one element.
                return @" AND EXISTS ( SELECT secobject FROM dwadmin.aclsecurity WHERE objectid=secobject AND (secrule IN (:secrules) OR (secuser IN (:users) AND secright & 1 = 1 AND secrule = 0) ) )
                        AND NOT EXISTS ( SELECT secobject FROM dwadmin.aclsecurity WHERE objectid=secobject AND ( secrule IN(:denyrules ) OR ( secuser IN (:users) AND secright= 0 AND secrule = 0) ) )";
            }

        }
        /// <summary>
        /// Provides the corresponding SQL string with parameters
        /// </summary>
        public string GetRootLevel_OnlyApprovedAppendix_SqlString {
            get {
                // Appended when the browse mode carries ApprovedOnly, and keeps only rows whose
                // approvalstatuscode is 2 or 3.
                return @" AND approvalstatuscode IN (2,3)";
            }
        }
        /// <summary>
        /// Returns a (paged) List of all Objects which are 
        /// not yet deleted / deleted depending on the 
        /// dvSearchObjecttype parameter, with the parameter 
        /// parentId as root object.
        /// </summary>
        /// <returns>
        /// IList[Objects] collection
        /// </returns>
        /// <param name='totalItemCount'>
        /// Out-parameter. 
        /// Contains the overall count of the queried 
        /// objects. This value can be used for the 
        /// GUI-based paging.
        /// </param>
        internal IList<Objects> GetList(GetList request, out int totalItemCount) {
            // All known object type ids, mapped from the Objecttypes list. The branches below
            // either narrow or replace this set. This full array is the fallback, and it leaves no
            // type out.
            var supportedObjectTypes = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, int[]>(Business.ObjectTypes.GetObjectTypes());
            var requestedTypes = supportedObjectTypes;

            // FilteredOnesAreLinks is tested first. When set, it replaces the type set with the
            // types whose identifier is "D", whatever the root or the other flags. Only
            // FilterByObjectTypeIds below can still override that choice.
            if (request.BrowseMode.HasFlag(dvBrowseMode.FilteredOnesAreLinks)) {
                requestedTypes = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("D")).ToArray();
            } else {
                // At root 0 the flags split the supported ids at the value 2.
                // IncludeSystemContainers is checked before Recycle, so with both flags set the
                // ids above 2 win. Example: supported ids {1,2,5,9} give {5,9} with
                // IncludeSystemContainers, {1,2} with Recycle alone, and all four otherwise.
                if (request.Root == 0) {
                    if (request.BrowseMode.HasFlag(dvBrowseMode.IncludeSystemContainers)) {
                        requestedTypes = supportedObjectTypes.Where(x => x > 2).ToArray();
                    } else if (request.BrowseMode.HasFlag(dvBrowseMode.Recycle)) {
                        requestedTypes = supportedObjectTypes.Where(x => x <= 2).ToArray();
                    } else { // also return the users, setting requestedTypes to supportedObjectTypes
                        requestedTypes = supportedObjectTypes;
                    }
                } else {
                    // Below a real root every supported type is requested; browse flags then only
                    // shape the SQL built in GetObjectsForRoot.
                    requestedTypes = supportedObjectTypes;
                }
            }

            // A non-empty caller filter replaces whatever was chosen above, including the
            // FilteredOnesAreLinks choice, while a null or empty filter leaves it untouched. The
            // ids are passed as given and are not checked against supportedObjectTypes here.
            if (request.FilterByObjectTypeIds != null && request.FilterByObjectTypeIds.Count > 0) {
                requestedTypes = request.FilterByObjectTypeIds.ToArray();
            }

            // This is the request's own list, not a copy. The ID condition appended below
            // therefore also shows up in request.ResultSortConditions after the call returns.
            List<dvSort> sortConditions = request.ResultSortConditions;
            // With no sort from the caller, results come newest-first by object id, in descending
            // order.
            if (sortConditions == null || sortConditions.Count == 0) {
                 sortConditions = new List<dvSort>();
                 sortConditions.Add(new dvSort
                {
                    SortOrder = dvSortOrder.Desc,
                    SortProperty = dvStandardField.Object_ID
                });
            }

            // Object id is unique, so adding it as the last ascending key makes the ORDER BY total
            // and keeps page boundaries stable when the other keys tie. Example: a caller sort of
            // name ascending becomes name ASC, id ASC. A sort that already mentions the id, in
            // either direction, is left alone.
            if(sortConditions.Where(x=>x.SortProperty == dvStandardField.Object_ID).Count() == 0) {
                sortConditions.Add(new dvSort
                {
                    SortOrder = dvSortOrder.Asc,
                    SortProperty = dvStandardField.Object_ID
                });
            }
            
            // Paging, the rights filter and access-right stamping all happen in GetObjectsForRoot.
            // totalItemCount is set there from a separate count query, not from the length of the
            // returned page.
            var pagedResultList = GetObjectsForRoot(request.Root, requestedTypes, request.BrowseMode, sortConditions, request.PageSize, request.PageNumber, out totalItemCount);

            return pagedResultList;
        }
        /// <summary>
        /// Subselect has been deprecated and should not be used anymore.
        /// If subselect is really needed, we should create a dedicated 
        /// db function instead of the current select statement in this 
        /// method, which is buggy.
        /// </summary>
        internal Objects SubSelectObject(Objects root, string[] path) {

            // A null root, or a null or empty path, returns null. So does a path segment that
            // matches no child.
            if (root != null)
            {
                if (path != null && path.Length != 0)
                {
                    IList<Objects> list = null;
                    int count = 0;

                    // Lists the children of root through GetList with the default browse mode and
                    // no sort, which gives the id-descending default, as page 0 of 1000 entries.
                    // Children beyond the first 1000 in that order are never compared. The session
                    // guid is parsed again from the active session's string, so a Sessionguid that
                    // is not a valid Guid throws here.
                    list = GetList((new GetList()
                    {
                        BrowseMode = dvBrowseMode.Default,
                        PageNumber = 0,
                        PageSize = 1000,
                        Root = root.Objectid,
                        SessionGuid = Guid.Parse(this.ActiveUserSession.Sessionguid)
                    }),out count);

                    foreach (Objects currentObject in list)
                    {
                        // Names are compared case-insensitively under the current culture. The
                        // first matching child in list order is taken, and no other sibling with
                        // the same name is tried, even when the deeper lookup returns null.
                        if (currentObject.Name.Equals(path[0], StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (path.Length > 1)
                            {
                                // Recurses with the first segment dropped: path ["A","B","C"]
                                // continues under the matched A with ["B","C"]. A one-element path
                                // returns the match itself.
                                return SubSelectObject(currentObject, path.Where((string val, int idx) => idx > 0).ToArray());
                            }
                            else
                            {
                                return currentObject;
                            }
                        }
                    }

                }
            }
            return null;


        }

        /// <summary>
        /// Provides the Tree List for Browsing 
        /// containers (clerks, workflow...)
        /// </summary>
        /// <param name="totalItemCount">
        /// Out-parameter. 
        /// Contains the overall count of the queried 
        /// objects. This value can be used for the 
        /// GUI-based paging.
        /// </param>
        internal IList<Objects> GetTree(GetTree request, out int totalItemCount) {
            List<int> typeIds = new List<int>();

            // The Default test uses ==, so it only matches a mode with no flag combined. Any root
            // above 0 always gets identifiers C, W, E and G. At root 0, IncludeSystemContainers
            // (checked first) gives C, W and E, and Recycle gives G. Any other mode leaves typeIds
            // empty.
            if (request.Root > 0 || request.BrowseMode == dvBrowseMode.Default) {
                typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("C")));
                typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("W")));
                typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("E")));
                typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("G")));
            } else if(request.BrowseMode.HasFlag(dvBrowseMode.IncludeSystemContainers)) {
                typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("C")));
                typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("W")));
                typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("E")));
            } else if (request.BrowseMode.HasFlag(dvBrowseMode.Recycle)) {
                typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier("G")));
            }
            // Sorted ascending after the per-identifier lists are concatenated. This changes only
            // the order in which the otlist parameter is listed, not which rows an IN test
            // matches.
            typeIds.Sort();


            // Trees default to name ascending, unlike GetList's id-descending default. As in
            // GetList, the request's own list is extended in place, and object id is added as the
            // ascending tie-breaker when it is absent.
            List<dvSort> sortConditions = request.ResultSortConditions;
            if (sortConditions == null || sortConditions.Count == 0) {
                sortConditions = new List<dvSort>();
                sortConditions.Add(new dvSort {
                    SortOrder = dvSortOrder.Asc,
                    SortProperty = dvStandardField.Object_Name
                });
            }

            if (sortConditions.Where(x => x.SortProperty == dvStandardField.Object_ID).Count() == 0) {
                sortConditions.Add(new dvSort {
                    SortOrder = dvSortOrder.Asc,
                    SortProperty = dvStandardField.Object_ID
                });
            }


            // A fixed page of up to 10000 entries, page 0, is requested. A tree level larger than
            // that is cut off in the returned list, while totalItemCount still reports the full
            // count from the count query.
            var pagedResultList = GetObjectsForRoot(
                request.Root,
                typeIds.ToArray(),      // don't limit to system containers for objecttype check, since we don't check 
                request.BrowseMode,     // in getrootlevel if row.objecttype = ANY (bdo_objecttypes) FOR COUNT, LIMIT, OFFSET queries. slow server 
                sortConditions,
                10000,
                0,
                out totalItemCount);

            return pagedResultList;

        }
        /// <summary>
        /// Executes the sql to get the list from the database
        /// </summary>
        internal IList<Objects> GetObjectsForRoot(int root, int[] requestedTypes, dvBrowseMode browseMode, List<dvSort> sortConditions, int pageSize, int pageNumber, out int totalItemCount) {
            try {
                // The rule and deny lists stay null outside user context. They are read only in
                // the user-context branches below, so every place that binds or uses them tests
                // the same ExecutionContext condition as this block.
                List<int> ruleIds = null, ruleIdsForBrowsing = null;
                List<int> denyIds = null;
                List<int> userIds = ActiveUserSession.AllUserAndGroupIds;
                Dictionary<RuleBasedSecurity.RuleAndObjecttypeIdentifier, RuleAccessRightElement> dictOfVisibleRulesForRequestedOts = null;   
                Dictionary<RuleBasedSecurity.RuleAndObjecttypeIdentifier, RuleAccessRightElement> dictOfBrowseRulesForRequestedOts = null;   

                if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext) {
                    var reqRights = new AccessRights(1);
                    // Rules that give at least the right represented by AccessRights(1) for the
                    // requested types feed :secrules. The dictionary is keyed by rule and object
                    // type, so a rule serving several types appears once per type. Distinct
                    // reduces the keys to unique rule ids (Constrid).
                    dictOfVisibleRulesForRequestedOts = Business.RuleBasedSecurity.GetAccessRuleDictForQueryTypesAndRequiredRights(requestedTypes, reqRights);
                    ruleIds = dictOfVisibleRulesForRequestedOts.Keys.Select(x => x.Constrid).Distinct().ToList();

                    // A second dictionary over all rules for these types, with no required right.
                    // Its rule ids limit the ACL rows fetched after paging, and its values supply
                    // the rights merged into each returned object.
                    dictOfBrowseRulesForRequestedOts = Business.RuleBasedSecurity.GetAccessRuleDictForQueryTypes(requestedTypes);
                    ruleIdsForBrowsing = dictOfBrowseRulesForRequestedOts.Keys.Select(x => x.Constrid).Distinct().ToList();               

                    var denyDictionary = Business.RuleBasedSecurity.GetDenyRuleDictForQueryTypes(requestedTypes);
                    // Deny rules are keyed by rule id alone, so the keys are used directly for
                    // :denyrules.
                    denyIds = denyDictionary.Keys.ToList(); 

                    if (ruleIds == null) ruleIds = new List<int>();
                    // An IN list bound from an empty collection cannot produce valid SQL. An empty
                    // rule list is therefore given the single element -1, and the deny list gets
                    // the same treatment just below.
                    if (ruleIds.Count == 0) ruleIds.Add(-1);

                    if (denyIds == null) denyIds = new List<int>();
                    if (denyIds.Count == 0) denyIds.Add(-1);
                }

                // The count query is built and run first, because its result decides whether the
                // row query runs at all. Fragments are appended in the same order and under the
                // same conditions as for the row query, so both bind the same parameter set.
                string sql = GetRootLevelCount_SqlString;
                if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext) {
                    sql = sql + GetRootLevel_RuleAppendix_SqlString;
                }
                if (browseMode.HasFlag(dvBrowseMode.ApprovedOnly)) {
                    sql = sql + GetRootLevel_OnlyApprovedAppendix_SqlString;
                }
                if (root == 0) {
                    sql = sql + GetRootLevel_SystemreferenceAppendix_SqlString;
                }
                // Parameters are bound by name, so binding order does not matter. Every parameter
                // in the assembled text must still be bound, which is why the user-context and
                // root-0 bindings below repeat the conditions that appended their fragments.
                var query = Session.CreateSQLQuery(sql);

                query.SetInt32("root", root);
                // ShowDeleted raises the deleteflag ceiling from 0 to 2. By default only rows with
                // deleteflag 0 match; with ShowDeleted, rows with 0, 1 or 2 match.
                query.SetInt32("deleteFlag", browseMode.HasFlag(dvBrowseMode.ShowDeleted) ? 2 : 0);
                // SetParameterList expands :otlist into one bind parameter per type id in
                // requestedTypes.
                query.SetParameterList("otlist", requestedTypes);

                if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext) {
                    query.SetParameterList("secrules", ruleIds);
                    query.SetParameterList("denyrules", denyIds);
                    query.SetParameterList("users", userIds);
                }

                if (root == 0) {
                    query.SetInt32("systemreference", ValidatedRequestContext.SystemReferenceId);
                }
                query.SetTimeout(120); // Timeout for calculating count of objects for one browsing level.
                // UniqueResult returns an object whose numeric type depends on the database
                // driver, and Convert.ToInt32 accepts any of those types.
                totalItemCount = Convert.ToInt32(query.UniqueResult());

                // skipNumber is the zero-based offset of the page's first row. Example: with 45
                // matches and pageSize 20, page 2 skips 40 and returns the last 5 rows, while page
                // 3 skips 60 and returns an empty list without running the row query. With
                // pageSize 0 the offset is 0, so the early return only happens when nothing
                // matches.
                int skipNumber = pageNumber * pageSize;
                // if there are no objects return empty list
                if (totalItemCount <= skipNumber) {
                    return new List<Objects>();
                }

                // Each condition whose order is not NoOrder becomes "column DIRECTION,", using the
                // field enum's string value and the upper-cased order name. Example: Name Asc then
                // ID Desc gives two terms ending in ASC and DESC. If every condition is NoOrder,
                // the string stays empty and no ORDER BY is emitted.
                string sortString = string.Empty;
                if (sortConditions!=null && sortConditions.Count>0) {
                    foreach (var gos in sortConditions) {
                        if (gos.SortOrder != dvSortOrder.NoOrder) {
                            sortString += string.Format("{0} {1},", gos.SortProperty.GetStringValue(), gos.SortOrder.ToString().ToUpper());
                        }
                    }
                }
                // Trim removes the trailing comma left by the last appended term.
                sortString = sortString.Trim(',');

                sql = GetRootLevel_SqlString;
                if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext) {
                    sql = sql + GetRootLevel_RuleAppendix_SqlString;
                }
                if (browseMode.HasFlag(dvBrowseMode.ApprovedOnly)) {
                    sql = sql + GetRootLevel_OnlyApprovedAppendix_SqlString;
                }
                if (root == 0) {
                    sql = sql + GetRootLevel_SystemreferenceAppendix_SqlString;
                }
                // ORDER BY has to follow every WHERE fragment, so it is appended last.
                if (sortString.Length > 0)
                    sql = sql + " ORDER BY " + sortString;
                // A fresh query object is created for the row text, so every parameter already
                // bound on the count query is bound again below.
                query = Session.CreateSQLQuery(sql);

                // Maps the {obj} alias to the Objects entity, so List<Objects> returns mapped
                // instances rather than raw rows.
                query.AddEntity("obj", typeof(Objects));

                query.SetInt32("deleteFlag", browseMode.HasFlag(dvBrowseMode.ShowDeleted) ? 2 : 0);
                query.SetInt32("root", root);
                query.SetParameterList("otlist", requestedTypes);

                if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext) {
                    query.SetParameterList("secrules", ruleIds);
                    query.SetParameterList("denyrules", denyIds);
                    query.SetParameterList("users", userIds);
                }

                if (root == 0) {
                    query.SetInt32("systemreference", ValidatedRequestContext.SystemReferenceId);
                }

                // A positive pageSize limits the result to one page starting at skipNumber. A
                // pageSize of 0 or less fetches every matching row in one list.
                if (pageSize > 0) {
                    query.SetMaxResults(pageSize).SetFirstResult(skipNumber);
                }

                query.SetTimeout(120); // Timeout for calculating count of objects for one browsing level.
                IList<Objects> resultList = query.List<Objects>();
                // Any returned row whose Parentobject differs from root is marked IsLink = true.
                // Rows parented directly by root keep the IsLink value they were loaded with.
                resultList.Where(x => x.Parentobject != root).ToList().ForEach(x => x.IsLink = true);


                #region // rights checking

                if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext) {

                    // Indexes the page's objects by id, so ACL rows, which carry only the object
                    // id, can be matched back to their object. A repeated id would keep the last
                    // instance.
                    Dictionary<int, Objects> selectedObjectDict = new Dictionary<int, Objects>();
                    foreach (Objects element in resultList)
                        selectedObjectDict[element.Objectid] = element;

                    var aclsecurityElementList = new List<Aclsecurity>();
                    // Only the objects of the current page are checked. Their ids are split into
                    // chunks of 500 so that each Criteria IN clause stays bounded; 1200 ids give
                    // three queries of 500, 500 and 200 ids.
                    var objectidList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, List<int>>(resultList);
                    var chunkedOidList = clsHelper.Chunk(objectidList, 500);
                    foreach (var oidChunk in chunkedOidList) {
                        // Fetches the chunk's ACL rows that name either a browsing rule for the
                        // requested types or one of the caller's user or group ids. Rows for other
                        // rules or users are never loaded.
                        ICriteria aclSecurityQuery = Session.CreateCriteria<Aclsecurity>()
                                                      .Add(Restrictions.In("Secobject", oidChunk.ToList()))
                                                      .Add(Restrictions.Or(
                                                        Restrictions.In("Secrule", ruleIdsForBrowsing),
                                                        Restrictions.In("Secuser", ActiveUserSession.AllUserAndGroupIds)));
                        // Rows from all chunks are collected before any rights are assigned, so
                        // the merge below treats them as one list regardless of chunk boundaries.
                        aclsecurityElementList.AddRange(aclSecurityQuery.List<Aclsecurity>());
                    }
                    // assign rights to resultList elements
                    foreach (Aclsecurity element in aclsecurityElementList) {
                        // ACL rows are applied in the order the queries return them. A row sets
                        // AccessRight while it is still 0 or below; after that each row's right is
                        // combined with the current value through MergeWith. Rule rows take the
                        // right stored for that rule and the object's type, and a rule with no
                        // entry for this type is ignored. Rule-less user or group rows use their
                        // own Secright. Rows with Secright 0 are skipped, since such rows already
                        // exclude the object in the SQL.
                        int currentSecobject = element.Secobject;
                        if (element.Secrule > 0) {
                            var identifier = new RuleBasedSecurity.RuleAndObjecttypeIdentifier(element.Secrule, selectedObjectDict[currentSecobject].Objecttype);
                            if (dictOfBrowseRulesForRequestedOts.ContainsKey(identifier)) {
                                var ruleAccessRightElement = dictOfBrowseRulesForRequestedOts[identifier];
                                var currentObjectAccessRight = selectedObjectDict[currentSecobject].AccessRight;

                                // if rights > 0 was set by a previous security rule,
                                // the new rule's rights only overwrite(merge) the rights 
                                // if the new rights are stricter
                                if (currentObjectAccessRight > 0) {
                                    selectedObjectDict[currentSecobject].AccessRight = (int)new AccessRights(ruleAccessRightElement.AccessRight).MergeWith(currentObjectAccessRight).AccessRight;
                                } else {
                                    selectedObjectDict[currentSecobject].AccessRight = ruleAccessRightElement.AccessRight;
                                }
                            }
                        } else if (element.Secuser > 0 && element.Secright > 0) {
                            // if rights > 0 was set by a previous security rule,
                            // the new rule's user rights only overwrite(merge) the rights 
                            // if the new rights are stricter
                            var currentObjectAccessRight = selectedObjectDict[currentSecobject].AccessRight;
                            if (currentObjectAccessRight > 0) {
                                selectedObjectDict[currentSecobject].AccessRight = (int)new AccessRights(element.Secright).MergeWith(currentObjectAccessRight).AccessRight;
                            } else {
                                selectedObjectDict[currentSecobject].AccessRight = (int)new AccessRights(element.Secright).AccessRight;
                            }
                        }
                    }
                }
                else if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.DvImportContext) {
                    // Import context gets full rights on every returned object. Any other non-user
                    // context leaves AccessRight exactly as it was loaded from the database.
                    var allRights = (int)AccessRights.CreateFullAccessRights().AccessRight;
                    foreach (Objects o in resultList) {
                        o.AccessRight = allRights;
                    }
                }
                #endregion

                foreach (Objects o in resultList) {
                    // Runs after the rights merge, in every execution context, so the helper sees
                    // each object's final AccessRight.
                    clsHelper.FixAccessRightsForSystemRestrictedDocs(o);
                }

                return resultList;
            } catch (Exception ex) {
                // Logs the full exception text, then rethrows with a bare throw, which keeps the
                // original stack trace for the caller.
                aku.ErrorFormat("GetObjectsForRoot: Error running query. Details: {0}", ex.ToString());
                throw;
            }
        }
        /// <summary>
        /// Returns a (paged) List of all Objects which are 
        /// in the recycle bin. This means all objects where 
        /// the deleteflag is > 0.
        /// </summary>
        /// <returns>
        /// IList[Objects] collection
        /// </returns>
        /// <param name='totalItemCount'>
        /// Out-parameter. 
        /// Contains the overall count of the queried 
        /// objects. This value can be used for the 
        /// GUI-based paging.
        /// </param>
        internal IList<Objects> GetHistoryObjectList(GetHistoryObjectList request, out int totalItemCount) {
            List<int> typeIds = new List<int>();
            string s = request.ObjectTypeClasses;
            // Each character of ObjectTypeClasses selects the types with that identifier, checked
            // case-sensitively against "UGDLCWE". "DC" adds the D types and then the C types, a
            // repeated letter adds its ids twice, and "dc" fails on its first character.
            for (int i = 0; i < s.Length; i++) {
                char objTypeClass = s[i];
                if ("UGDLCWE".Contains(objTypeClass)) {
                    typeIds.AddRange(StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(Business.ObjectTypes.GetObjectTypesByTypeIdentifier(objTypeClass.ToString())));
                } else {
                    // The first unknown character aborts the whole request with
                    // InvalidObjectTypeClassException, before any type list is passed on.
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetHistoryObjectList", "GetHistoryObjectList_InvalidObjectTypeClassesException");
                    throw new InvalidObjectTypeClassException("anonymous", msg);
                }
            }

            var result = this.GetObjects(request.HistoryType, typeIds.ToArray(), request.ResultSortConditions, request.PageSize, request.PageNumber, out totalItemCount);
            return result;
        }
        /// <summary>
        /// Executes the sql to get the list from the database
        /// </summary>
        internal IList<Objects> GetObjects(dvDashboardType historyType, int[] requestedTypes, List<dvSort> sortConditions, int pageSize, int pageNumber, out int totalItemCount) {
            totalItemCount = 0;
            return new List<Objects>();
        }
        /// <summary>
        /// Returns a specified object by its ID.
        /// Throws ObjectNotFoundException if the requested
        /// object could not be found.
        /// </summary>
        internal Objects GetObject(int objectId) {
            Objects objects; // output parameter of the AccessRightsForObject method

            // The security call returns the rights and, through the out parameter, the loaded
            // object. objects is only used once the rights test passes.
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out objects);

            // The object is returned only when its entry may be shown, its full or public details
            // may be shown, and its type is not forbidden. Failing any of the three raises the
            // same InsufficientAccessRightsException, so a forbidden type is reported as missing
            // rights.
            if (rights.ShowObjectEntry
                &&
                (rights.ShowObjectDetails || rights.ShowPublicObjectDetails)
                &&
                (_restrictedOtList == null || !_restrictedOtList.Contains(objects.Objecttype))
                ) {
                // The type is loaded only after the access check, and it only picks the branch
                // below.
                Objecttypes ot = Business.ObjectTypes.GetObjectType(objects.Objecttype);

                // The ShowObjectDetails event is logged before the type-specific branch, so it is
                // written even when the E branch returns null.
                EventLogger.LogEvent(Session, objects, 0, null, null, ActiveUserSession, dvEvent.ShowObjectDetails);
                // Stores the computed rights on the entity, so later calls such as
                // GetObjectPropertyList can derive their rights from AccessRight.
                objects.AccessRight = (int)rights.AccessRight;

                // Objects of an E type are refreshed by whichever source handles their type,
                // either a system-link query or a lookup plugin. The refreshed object is returned
                // instead of the loaded one. If neither source handles the type, result stays null
                // and null is returned.
                if (ot.Typeidentifier.Equals("E", StringComparison.CurrentCultureIgnoreCase)) {
                    Objects result = null;
                    var queryFailed = false;
                    if (Business.ProviderFunctions.IsSystemLinkQuery(ot))
                    {
                        result = Business.ProviderFunctions.UpdateInternalObjectForId(objects, out queryFailed);
                    }
                    else if (Business.LookupPluginManagement.IsLookupPluginQuery(ot))
                    {
                        result = Business.LookupPluginManagement.UpdateInternalObjectForId(objects, out queryFailed);
                    }

                    return result;
                } else {
                    return objects;
                }
            } else {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetObject", "GetObject_InsufficientAccessRightsException", objectId);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
            }
        }
        /// <summary>
        /// Returns a list of Objects ahving an absolute path to objectid 1  (so the root is objectid =1)
        /// If any object does not exist, it is ignored, and not included int the resulting list.
        /// </summary>
        /// <param name="absPath"></param>
        /// <returns></returns>
        internal IList<Objects> GetObjectsForPath(string absPath) {
            // Null or empty input returns null, not an empty list.
            if (string.IsNullOrEmpty(absPath))
                return null;

            var list = new List<Objects>();
            // The path is a dot-separated list of ids, and empty segments are dropped. So
            // "1.25.300" and ".1..25.300." both give 1, 25, 300, in that order.
            string[] elementIds = absPath.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string element in elementIds) {
                // Convert.ToInt32 throws FormatException for a non-numeric segment. Only
                // ObjectNotFoundException is caught below, so such a path aborts the whole call.
                int elementId = Convert.ToInt32(element);

                // Ids of 0 or below are skipped without a lookup.
                if (elementId > 0) {
                    Objects o = null;
                    try {
                        AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(elementId, out o);
                        if (o != null) {
                            o.AccessRight = (int)rights.AccessRight;
                            // AccessRight is stored on every object that loads, but only objects
                            // whose entry may be shown join the list. A hidden ancestor therefore
                            // leaves a gap in the returned path.
                            if (rights.ShowObjectEntry && o != null) {
                                list.Add(o);
                            }
                        }
                    } catch (cyravik.Contract.Exceptions.ObjectNotFoundException ex) {
                        // A missing id is logged as a warning and skipped, and the remaining path
                        // elements are still returned.
                        aku.WarnFormat("Abspath element not found. Details: {0}", ex.Message);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Provides the complete list of properties for a specified Objects 
        /// which can then be rendered as sensible dialog to the user.
        /// </summary>
        /// <returns></returns>
        /// <param name='o'>
        /// business object for which to generate the metadata
        /// </param>
        /// <param name='requestPurpose'>
        /// indicates what the meatadata is needed for
        /// </param>
        internal IList<dvObjectProperty> GetObjectPropertyList(Objects o, GetObjectProperties.RequestPurpose requestPurpose) {

            // The callers send 013's purposes; the switches below spell those of another version.
            // Each is read as the one giving what its callers read: an existing object's fields
            // as shown and edited (with its type and id, as a save needs them), the read-only set
            // with the document fields of every type (an export's index columns), or a new object.
            switch (requestPurpose) {
                // After this switch, requestPurpose holds either a value that the field switches
                // below test or a value they ignore. Those switches have no default branch, so a
                // purpose missing from a field's switch just leaves that field out. The calls in
                // this class pass NewObject, ModifyExisting or Generator, none of which a case
                // here changes.
                case GetObjectProperties.RequestPurpose.DisplayObject:
                case GetObjectProperties.RequestPurpose.DataView:
                case GetObjectProperties.RequestPurpose.StandardReadAccess:
                case GetObjectProperties.RequestPurpose.ClientGet:
                case GetObjectProperties.RequestPurpose.Undefined:
                    requestPurpose = GetObjectProperties.RequestPurpose.ModifyExisting;
                    break;
                case GetObjectProperties.RequestPurpose.Export:
                case GetObjectProperties.RequestPurpose.AdvancedQuery:
                case GetObjectProperties.RequestPurpose.ObjectApi:
                    requestPurpose = GetObjectProperties.RequestPurpose.Api;
                    break;
                case GetObjectProperties.RequestPurpose.CreateFolder:
                case GetObjectProperties.RequestPurpose.LoadForSave:
                case GetObjectProperties.RequestPurpose.ProcessBusinessProperties:
                    requestPurpose = GetObjectProperties.RequestPurpose.NewObject;
                    break;
            }
            
            List<dvObjectProperty> result = new List<dvObjectProperty>();
            // Rights come from the AccessRight already stored on o, for example by GetObject,
            // GetObjectsForPath or GetObjectsForRoot. Nothing is queried here, so an object never
            // stamped by those calls is judged by whatever value its AccessRight holds.
            AccessRights rights = new AccessRights(o.AccessRight);

            Objecttypes ot = null;
            bool isUser = false;
            bool isGroup = false;
            bool isLink = false;
            dvObjectProperty p = null;

            // Objects of a forbidden type yield null instead of a list, so callers that iterate
            // the result receive null for such objects.
            if (StaticObjects.Restrictions.ContainsKey("ForbiddenObjecttypes")) {
                if (_restrictedOtList.Contains(o.Objecttype)) {
                    return null;
                }
            }
            
            ot = Business.ObjectTypes.GetObjectType(o.Objecttype);

            // Identifier comparisons are case-insensitive. Users get the user prompts for name and
            // description, users and groups get the mail-address field, and links get a multi-line
            // name.
            isUser = ot.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase);
            isGroup = ot.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase);
            isLink = ot.Typeidentifier.Equals("L", StringComparison.CurrentCultureIgnoreCase);

            // Created once per call for o, and consulted only for extended fields of NewObject or
            // ChangeType requests whose definition carries an auto-calc expression.
            BusinessAutoCalcProcessor autoCalcProcessor = Business.AutoCalcProcessor(o);

            #region fixed fields

            #region OBJ_NAME
            // position counts every fixed field that is built, whether or not it is added, so
            // positions have gaps where a field is skipped. Extended definitions later overwrite
            // Position with their own value, and the final sort uses Position within each
            // category.
            int position = 0;
            string fieldName = "OBJ_NAME";
            string fieldPrompt = isUser ? LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "USER_NAME") : LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName);

            p = new dvObjectProperty {
                FieldId = (int)dvStandardField.Object_Name,
                FieldName = fieldName,
                FieldPrompt = fieldPrompt,
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "S",
                Position = position++,
                Required = true,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueString = o.Name,
                LookupValues = null,
                LookupValuesOnly = false,
                MultiLine = isLink,
            };

            // Every fixed field follows the same pattern: build the property with its value from
            // o, then let the purpose decide whether it is added, visible and editable. For the
            // name, a copy keeps it editable but drops Required, and ModifyExisting allows editing
            // only with the EditObjectEntry right.
            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.NewObject:
                case GetObjectProperties.RequestPurpose.ChangeType:
                    p.ReadOnly = false;
                    p.Visible = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    p.Required = false;
                    p.ReadOnly = false;
                    p.Visible = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                    p.ReadOnly = !rights.EditObjectEntry;
                    p.Visible = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                case GetObjectProperties.RequestPurpose.Api:
                case GetObjectProperties.RequestPurpose.Generator:
                    p.ReadOnly = true;
                    p.Visible = true;
                    result.Add(p);
                    break;
            }


            #endregion //OBJ_NAME

            #region OBJ_DESCRIPTION

            fieldName = "OBJ_DESCRIPTION";
            fieldPrompt = isUser ? LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "USER_FULLNAME") : LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName);
            p = new dvObjectProperty {
                FieldId = (int)dvStandardField.Object_Description,
                FieldName = fieldName,
                FieldPrompt = fieldPrompt,
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "S",
                Position = position++,
                Required = false,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueString = o.Description,
                LookupValues = null,
                LookupValuesOnly = ot.Descriptionlookup ?? false,
                MultiLine = true,
            };

            // A description limited to lookup values must be chosen, so LookupValuesOnly makes it
            // required. Predefined descriptions hold one option per line, split on CRLF or LF, and
            // offering that list also turns the field single-line.
            if (p.LookupValuesOnly) p.Required = true;
            if (!String.IsNullOrEmpty(ot.Predefineddescription)) {
                p.LookupValues = ot.Predefineddescription.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                p.MultiLine = false;
            }

            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.NewObject:
                case GetObjectProperties.RequestPurpose.ChangeType:
                    // New objects and type changes show the type's default description as resolved
                    // by DefaultValueProcessor. A null result leaves the field empty rather than
                    // keeping o.Description.
                    var objectSpecificDefaultDescription = Business.DefaultValueProcessor.ProcessDefaultValue(ot.Defaultdescription);
                    p.FieldValueString = objectSpecificDefaultDescription == null ? null : objectSpecificDefaultDescription.ToString();
                    p.ReadOnly = false;
                    p.Visible = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    p.ReadOnly = false;
                    p.Visible = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                    p.ReadOnly = !rights.EditObjectEntry;
                    p.Visible = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                case GetObjectProperties.RequestPurpose.Api:
                case GetObjectProperties.RequestPurpose.Generator:
                    p.ReadOnly = true;
                    p.Visible = true;
                    result.Add(p);
                    break;
            }

            #endregion // OBJ_DESCRIPTION

            #region OBJ_MAILFROM(from USER_MAILADDRESS for users)
            fieldName = "USER_MAILADDRESS";
            p = new dvObjectProperty {
                FieldId = (int)dvStandardField.UserMailaddress,
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "S",
                Position = position++,
                Required = false,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueString = o.Mailfrom,
                LookupValues = null,
                LookupValuesOnly = false
            };

            // Only user and group objects get USER_MAILADDRESS, filled from o.Mailfrom. Other
            // types skip this block, and D types get OBJ_MAILFROM further below. Api has no case
            // here, so an Api request for a user gets no mail-address entry from this block.
            if (isUser || isGroup) {
                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectEntry;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }
            }
            #endregion // OBJ_MAILFROM

            #region OBJ_OBJECTTYPE

            fieldName = "OBJ_OBJECTTYPE";
            p = new dvObjectProperty {
                FieldId = (int)(dvStandardField.Object_Objecttype),
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "N",
                Position = position++,
                Required = true,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueNumeric = o.Objecttype,
                LookupValues = null,
                LookupValuesOnly = false
            };

            // The type id is added as a hidden, read-only entry for ModifyExisting, NewObject,
            // ChangeType and Generator. PublicMetadata, CopyExisting and Api leave it out, and
            // GetObjectFromPropertyList reads the type from exactly one such entry.
            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.NewObject:
                case GetObjectProperties.RequestPurpose.ChangeType:
                case GetObjectProperties.RequestPurpose.Generator:
                    p.Visible = false;
                    p.ReadOnly = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    break;
            }

            #endregion // OBJ_OBJECTTYPE
            fieldName = "OBJ_OBJECTTYPENAME";
            p = new dvObjectProperty {
                FieldId = (int)(dvStandardField.Object_ObjecttypeName),
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "S",
                Position = position++,
                Required = true,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueString = ot.Displayname,
                LookupValues = null,
                LookupValuesOnly = false
            };

            // The type's display name is read-only wherever it appears, and is left out for new
            // objects, copies and public metadata.
            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.NewObject:
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    break;
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.ChangeType:
                case GetObjectProperties.RequestPurpose.Generator:
                case GetObjectProperties.RequestPurpose.Api:
                    p.Visible = true;
                    p.ReadOnly = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                    break;
            }

            #region OBJ_OBJECTID

            fieldName = "OBJ_OBJECTID";
            // An unsaved object (id 0 or below) gets a null numeric value instead of 0.
            // GetObjectFromPropertyList then treats it as new, because it only loads ids above 0.
            int? oid = null;
            if (o.Objectid > 0) oid = o.Objectid;
            p = new dvObjectProperty {
                FieldId = (int)(dvStandardField.Object_ID),
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "N",
                Position = position++,
                Required = true,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueNumeric = oid,
                LookupValues = null,
                LookupValuesOnly = false
            };

            // For a new object the id entry is still added, but hidden. For a copy it becomes
            // optional and editable, and public metadata shows it editable.
            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.ChangeType:
                case GetObjectProperties.RequestPurpose.Api:
                case GetObjectProperties.RequestPurpose.Generator:
                    p.Visible = true;
                    p.ReadOnly = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.NewObject:
                    p.Visible = false;
                    p.ReadOnly = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    p.Required = false;
                    p.Visible = true;
                    p.ReadOnly = false;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                    p.Visible = true;
                    p.ReadOnly = false;
                    result.Add(p);
                    break;
            }

            #endregion // OBJ_OBJECTID

            #region OBJ_DATECREATED

            fieldName = "OBJ_DATECREATED";
            p = new dvObjectProperty {
                FieldId = (int)(dvStandardField.Object_DateCreated),
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "D",
                Position = position++,
                Required = true,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueDateTime = o.Datecreated,
                LookupValues = null,
                LookupValuesOnly = false
            };

            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.ChangeType:
                case GetObjectProperties.RequestPurpose.Api:
                case GetObjectProperties.RequestPurpose.Generator:
                    p.Visible = true;
                    p.ReadOnly = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.NewObject:
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                    p.Visible = true;
                    p.ReadOnly = false;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    p.Visible = true;
                    p.Required = false;
                    p.ReadOnly = false;
                    result.Add(p);
                    // The value is cleared after the Add. result holds the same instance, so the
                    // listed creation date of a copy is empty.
                    p.FieldValueDateTime = null;
                    break;
            }


            #endregion // OBJ_DATECREATED

            #region OBJ_USERCREATED

            fieldName = "OBJ_USERCREATED";
            p = new dvObjectProperty {
                FieldId = (int)dvStandardField.Object_UserCreated,
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "S",
                Position = position++,
                Required = false,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueString = o.Createdusername,
                LookupValues = null,
                LookupValuesOnly = false
            };

            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.ChangeType:
                case GetObjectProperties.RequestPurpose.Api:
                case GetObjectProperties.RequestPurpose.Generator:
                    p.Visible = true;
                    p.ReadOnly = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.NewObject:
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                    p.Visible = true;
                    p.ReadOnly = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    p.Visible = true;
                    p.ReadOnly = false;
                    result.Add(p);
                    // Same pattern as the creation date: the creator name of a copy is cleared on
                    // the instance already in the list.
                    p.FieldValueString = null;
                    break;
            }

            #endregion // OBJ_USERCREATED

            #region PARENTOBJECT
            fieldName = "OBJ_PARENTOBJECT";
            p = new dvObjectProperty {
                FieldId = (int)dvStandardField.Object_Parentobject,
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "N",
                Position = position++,
                Required = true,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                LookupValues = null,
                LookupValuesOnly = false
            };

            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.NewObject:
                    // The parent id is filled in only here, so it exists only for ModifyExisting
                    // and NewObject. It is a hidden but editable value, which
                    // GetObjectFromPropertyList copies back to Parentobject when it has a value.
                    p.FieldValueNumeric = o.Parentobject;
                    p.Visible = false;
                    p.ReadOnly = false;
                    result.Add(p);
                    break;
            }

            #endregion // OBJ_PARENTOBJECT

            #region OBJ_DATEEDITED

            fieldName = "OBJ_DATEEDITED";
            p = new dvObjectProperty {
                FieldId = (int)(dvStandardField.Object_DateEdited),
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "D",
                Position = position++,
                Required = false,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueDateTime = o.Dateedited,
                LookupValues = null,
                LookupValuesOnly = false
            };

            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.ChangeType:
                case GetObjectProperties.RequestPurpose.Generator:
                    // An object never edited has a null Dateedited, and for these purposes the
                    // edit date is then left out rather than shown empty.
                    if (o.Dateedited != null) {
                        p.Visible = true;
                        p.ReadOnly = true;
                        result.Add(p);
                    }
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                case GetObjectProperties.RequestPurpose.Api:
                    p.Visible = true;
                    p.ReadOnly = false;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.NewObject:
                    break;
            }

            #endregion // OBJ_DATEEDITED

            #region OBJ_USEREDITED

            fieldName = "OBJ_USEREDITED";
            p = new dvObjectProperty {
                FieldId = (int)dvStandardField.Object_UserEdited,
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "S",
                Position = position++,
                Required = false,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueString = o.Editedusername,
                LookupValues = null,
                LookupValuesOnly = false
            };

            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.ChangeType:
                case GetObjectProperties.RequestPurpose.Generator:
                    // Whether the editing user appears is also decided by Dateedited, so the two
                    // edit fields appear or disappear together.
                    if (o.Dateedited != null) {
                        p.Visible = true;
                        p.ReadOnly = true;
                        result.Add(p);
                    }
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                case GetObjectProperties.RequestPurpose.Api:
                    p.Visible = true;
                    p.ReadOnly = false;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.NewObject:
                    break;
            }

            #endregion // OBJ_USEREDITED

            #region OBJ_SUBELEMENTOF

            fieldName = "OBJ_SUBELEMENTOF";
            p = new dvObjectProperty {
                FieldId = (int)dvStandardField.Object_SubElementOf,
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "N",
                Position = position++,
                Required = false,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                FieldFormat = null,
                FieldValueNumeric = 0,
                LookupValues = null,
                LookupValuesOnly = false
            };

            // Only a copy exposes the sub-element field, and it always starts at 0; every other
            // purpose omits it.
            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                    break;
                case GetObjectProperties.RequestPurpose.NewObject:
                    break;
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    p.Visible = true;
                    p.ReadOnly = false;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.PublicMetadata:
                    break;
                case GetObjectProperties.RequestPurpose.Api:
                    break;
                case GetObjectProperties.RequestPurpose.Generator:
                    break;
                case GetObjectProperties.RequestPurpose.ChangeType:
                    break;
            }

            #endregion // OBJ_SUBELEMENTOF

            #region OBJ_DELETEFLAG

            fieldName = "OBJ_DELETEFLAG";
            p = new dvObjectProperty {
                FieldId = (int)(dvStandardField.Object_DeleteFlag),
                FieldName = fieldName,
                FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                FieldType = "S",
                Position = position++,
                Required = false,
                Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "DeleteFlagDetails"),
            };

            switch (requestPurpose) {
                case GetObjectProperties.RequestPurpose.CopyExisting:
                    p.Visible = true;
                    p.ReadOnly = false;
                    // For a copy the delete flag is offered as the string choice "0" or "1" and
                    // must be one of them. The object's current flag is not filled in.
                    p.LookupValues = new string[] { "0", "1" };
                    p.LookupValuesOnly = true;
                    result.Add(p);
                    break;
                case GetObjectProperties.RequestPurpose.ModifyExisting:
                case GetObjectProperties.RequestPurpose.Generator:
                    // For ModifyExisting and Generator the flag is listed only for deleted objects
                    // (deleteflag above 0), as a read-only true boolean. Api always lists it, as a
                    // boolean computed from deleteflag.
                    if (o.Deleteflag > 0) {
                        p.FieldType = "B";
                        p.FieldValueBool = true;
                        p.Visible = true;
                        p.ReadOnly = true;
                        result.Add(p);
                    }
                    break;
                case GetObjectProperties.RequestPurpose.Api:
                    p.FieldType = "B";
                    p.FieldValueBool = o.Deleteflag > 0;
                    p.Visible = true;
                    p.ReadOnly = true;
                    result.Add(p);
                    break;
            }

            #endregion

            // The three deletion details are built only for deleted objects, and each is added
            // only for ModifyExisting or Generator.
            if (o.Deleteflag > 0) {

                #region OBJ_DELETEFLAGSETDATE
                fieldName = "OBJ_DELETEFLAGSETDATE";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_DeleteFlagSetDate),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "D",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "DeleteFlagDetails"),
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.Visible = true;
                        p.ReadOnly = true;
                        p.FieldValueDateTime = o.Deleteflagsetdate;
                        result.Add(p);
                        break;
                }
                #endregion //OBJ_DELETEFLAGSETDATE

                #region OBJ_DELETEFLAGSETBY

                fieldName = "OBJ_DELETEFLAGSETBY";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_DeleteFlagSetBy),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "DeleteFlagDetails"),
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.Visible = true;
                        p.ReadOnly = true;

                        if (o.Deleteflagsetby != null) {
                            // Deleteflagsetby holds an object id, which is resolved through the
                            // session to that object's name. If the id does not resolve, the field
                            // is still added, without a value.
                            var deleteFlagSetBy = Session.Get<Objects>(o.Deleteflagsetby.Value);
                            if (deleteFlagSetBy != null) {
                                p.FieldValueString = deleteFlagSetBy.Name;
                            }
                        }

                        result.Add(p);
                        break;
                }
                #endregion //OBJ_DELETEFLAGSETBY

                #region OBJ_DELETEREASON

                fieldName = "OBJ_DELETEREASON";
                p = new dvObjectProperty {
                    FieldId = (int)dvStandardField.Object_DeleteReason,
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "DeleteFlagDetails"),
                    FieldFormat = null,
                    FieldValueDateTime = o.Dateedited,
                    LookupValues = null,
                    LookupValuesOnly = false
                };


                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.Visible = true;
                        p.ReadOnly = true;

                        if (o.Deletereason != null) {
                            // The reason joins the standard text for the reason code with the free
                            // text, separated by " / " only when both are present. Code text S
                            // with free text F gives "S / F"; free text alone gives just "F".
                            p.FieldValueString = DeleteReasonStandardTextHelper.GetDeleteReasonStandardText(o.Deletereason.Value);
                        }
                        if (!String.IsNullOrEmpty(o.Deletereasontext)) {
                            if (!String.IsNullOrEmpty(p.FieldValueString))
                                p.FieldValueString += " / ";
                            p.FieldValueString += o.Deletereasontext;
                        }

                        result.Add(p);
                        break;
                }
                #endregion // OBJ_DELETIONREASON
            }


            // The status and approval fields that follow are built only for objects whose type
            // identifier is D, in any case.
            if (ot.Typeidentifier.ToUpper() == "D") {

                #region OBJ_STATUS

                fieldName = "OBJ_STATUS";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Status),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category"),
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                        p.Visible = true;
                        p.ReadOnly = false;
                        p.LookupValues = new string[] { "0", "1" };
                        p.LookupValuesOnly = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_STATUS

                #region APPROVAL INFO
                
                #region OBJ_APPROVALSTATUSCODE
                fieldName = "OBJ_APPROVALSTATUSCODE";
                p = new dvObjectProperty {
                    FieldId = (int)dvStandardField.Object_Approvalstatuscode,
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "N",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category")
                };
                switch (requestPurpose) 
                {
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                        
                        p.Visible = true;
                        p.ReadOnly = false;
                        // The localized help text for OBJ_APPROVALSTATUSCODE_LOOKUPVALUES is split
                        // on ';' into the display labels offered alongside the four numeric codes
                        // in ListValuesNumeric. Only a copy gets this editable list.
                        p.LookupValues = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, "OBJ_APPROVALSTATUSCODE_LOOKUPVALUES").Split(';');
                        p.ListValuesNumeric = new int?[] { 0,1,2,3 }; // 0 -> wfm, 1-> user, 2 -> approved, 3 -> denied
                        p.LookupValuesOnly = true; 
                        p.IsListType = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.Visible = false;
                        p.ReadOnly = true;
                        // Generator gets the stored approval code as a hidden, read-only numeric
                        // value.
                        p.FieldValueNumeric = o.Approvalstatuscode;
                        result.Add(p);
                        break;
                }
                #endregion
                #endregion
            }

            // The mail, document, voucher, transaction, validity and file fields are built for D
            // types, and also for any type when the purpose is Api or PublicMetadata.
            if (ot.Typeidentifier.ToUpper() == "D" || requestPurpose == GetObjectProperties.RequestPurpose.Api || requestPurpose == GetObjectProperties.RequestPurpose.PublicMetadata) {

                #region OBJ_MAILFROM

                fieldName = "OBJ_MAILFROM";
                p = new dvObjectProperty {
                    FieldId = (int)dvStandardField.Object_Mailfrom,
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Mail"),
                    FieldFormat = null,
                    FieldValueString = o.Mailfrom,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        // Name and description depend on EditObjectEntry, but these detail fields
                        // are editable under ModifyExisting only with the EditObjectDetails right.
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_MAILFROM

                #region OBJ_MAILTO

                fieldName = "OBJ_MAILTO";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Mailto),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Mail"),
                    FieldFormat = null,
                    FieldValueString = o.Mailto,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_MAILTO

                #region OBJ_MAILCC

                fieldName = "OBJ_MAILCC";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Mailcc),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Mail"),
                    FieldFormat = null,
                    FieldValueString = o.Mailcc,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_MAILCC

                #region OBJ_MAILSENDDATE

                fieldName = "OBJ_MAILSENDDATE";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Mailsenddate),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "D",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Mail"),
                    FieldFormat = null,
                    FieldValueDateTime = o.Mailsenddate,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_MAILSENDDATE

                #region OBJ_MAILSUBJECT

                fieldName = "OBJ_MAILSUBJECT";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Mailsubject),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Mail"),
                    FieldFormat = null,
                    FieldValueString = o.Mailsubject,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_MAILSUBJECT

                #region OBJ_BARCODE

                fieldName = "OBJ_BARCODE";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Barcode),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Document"),
                    FieldFormat = null,
                    FieldValueString = o.Barcode,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_BARCODE

                #region OBJ_DOCUMENTTYPE

                fieldName = "OBJ_DOCUMENTTYPE";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Documenttype),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Document"),
                    FieldFormat = null,
                    FieldValueString = o.Documenttype,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_DOCUMENTTYPE

                #region OBJ_EXTERNALVOUCHERNUMBER

                fieldName = "OBJ_EXTERNALVOUCHERNUMBER";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Externalvouchernumber),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,                    
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Document"),
                    FieldFormat = null,
                    FieldValueString = o.Externalvouchernumber,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_EXTERNALVOUCHERNUMBER

                #region OBJ_DOCUMENTDATE

                fieldName = "OBJ_DOCUMENTDATE";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Documentdate),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "D",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Document"),
                    FieldFormat = null,
                    FieldValueDateTime = o.Documentdate,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                // The document date is editable only for new objects and copies. ChangeType keeps
                // it read-only, unlike the other fields in this block.
                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_DOCUMENTDATE

                #region OBJ_VOUCHERNUMBER

                fieldName = "OBJ_VOUCHERNUMBER";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Vouchernumber),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Voucher"),
                    FieldFormat = null,
                    FieldValueString = o.Vouchernumber,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_VOUCHERNUMBER

                #region OBJ_VOUCHERTYPE

                fieldName = "OBJ_VOUCHERTYPE";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Vouchertype),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Voucher"),
                    FieldFormat = null,
                    FieldValueString = o.Vouchertype,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_VOUCHERTYPE

                #region OBJ_VOUCHERDATE

                fieldName = "OBJ_VOUCHERDATE";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Voucherdate),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "D",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Voucher"),
                    FieldFormat = null,
                    FieldValueDateTime = o.Voucherdate,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_VOUCHERDATE

                #region OBJ_TRANSACTIONKEY

                fieldName = "OBJ_TRANSACTIONKEY";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Transactionkey),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Transaction"),
                    FieldFormat = null,
                    FieldValueString = o.Transactionkey,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_TRANSACTIONKEY

                #region OBJ_TRANSACTIONTYPE

                fieldName = "OBJ_TRANSACTIONTYPE";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Transactiontype),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Transaction"),
                    FieldFormat = null,
                    FieldValueString = o.Transactiontype,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_TRANSACTIONTYPE

                #region OBJ_VALIDFROM

                fieldName = "OBJ_VALIDFROM";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Validfrom),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "D",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Validity"),
                    FieldFormat = null,
                    FieldValueDateTime = o.Validfrom,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_VALIDFROM

                #region OBJ_VALIDUNTIL

                fieldName = "OBJ_VALIDUNTIL";
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Validuntil),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "D",
                    Position = position++,
                    Required = false,
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Validity"),
                    FieldFormat = null,
                    FieldValueDateTime = o.Validuntil,
                    LookupValues = null,
                    LookupValuesOnly = false
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.NewObject:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.ChangeType:
                        p.ReadOnly = false;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                        p.ReadOnly = !rights.EditObjectDetails;
                        p.Visible = true;
                        result.Add(p);
                        break;
                    case GetObjectProperties.RequestPurpose.PublicMetadata:
                    case GetObjectProperties.RequestPurpose.Api:
                    case GetObjectProperties.RequestPurpose.Generator:
                        p.ReadOnly = true;
                        p.Visible = true;
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_VALIDUNTIL

                #region OBJ_FILESIZE

                fieldName = "OBJ_FILESIZE";
                // File size is emitted only for Generator, hidden, with a literal category and no
                // localized prompt or help text.
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Filesize),
                    FieldName = fieldName,
                    FieldType = "N",
                    FieldValueNumeric = o.Filesize,
                    Position = position++,
                    Required = false,
                    Visible = false,		// never required in MetadataRequest for new objects
                    Category = "FileInfo",
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.Generator:
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_FILESIZE

                #region OBJ_FILEEXTENSION

                fieldName = "OBJ_FILEEXTENSION";
                // The extension is visible only in a copy. For ModifyExisting and Generator it is
                // listed but hidden.
                p = new dvObjectProperty {
                    FieldId = (int)(dvStandardField.Object_Fileextension),
                    FieldName = fieldName,
                    FieldPrompt = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, fieldName),
                    FieldDescription = LocalizedMessageHelper.GetFixedFieldHelpText(this.ActiveUserSession, fieldName),
                    FieldType = "S",
                    FieldValueString = o.Fileextension,
                    Position = position++,
                    Required = false,
                    Visible = (requestPurpose == GetObjectProperties.RequestPurpose.CopyExisting),
                    Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "FileInfo"),
                };

                switch (requestPurpose) {
                    case GetObjectProperties.RequestPurpose.ModifyExisting:
                    case GetObjectProperties.RequestPurpose.CopyExisting:
                    case GetObjectProperties.RequestPurpose.Generator:
                        result.Add(p);
                        break;
                }

                #endregion // OBJ_FILEEXTENSION
            }

            #endregion

            // Extended fields are skipped for PublicMetadata. Every other purpose walks the type's
            // definitions, including definitions that reconfigure fixed entries already in result.
            if (!(requestPurpose == GetObjectProperties.RequestPurpose.PublicMetadata)) {
                IList<Objecttypedefinition> l = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(o.Objecttype, true);
                // Definitions are walked by category, then position. The walk order matters
                // because a definition can remove or alter an entry added earlier, while the order
                // of the final list is set again at the end.
                foreach (Objecttypedefinition def in l.OrderBy(x=>x.Category).ThenBy(x=>x.Position).ToList()) {
                    fieldName = def.Fieldname;

                    // For users, a definition named OBJ_MAILFROM is renamed so that it updates the
                    // USER_MAILADDRESS entry built above instead of adding a second mail field.
                    if (ot.Typeidentifier.ToUpper() == "U") {
                        if (fieldName.EqualsIgnoreCase("OBJ_MAILFROM"))
                            fieldName = "USER_MAILADDRESS";
                    }

                    // A definition whose name matches an existing entry, case-insensitively,
                    // configures that entry in place. Otherwise a new property keyed by the
                    // definition id is created, visible unless Fieldhidden is set to a non-zero
                    // value.
                    p = result.Where(x => x.FieldName.Equals(fieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                    if (p == null) {    // field does not yet exist, so this is an extentions fields
                        p = new dvObjectProperty { FieldId = (int)def.Objecttypedefinitionid, Visible = def.Fieldhidden == null || def.Fieldhidden == 0 };
                    }

                    if (requestPurpose == GetObjectProperties.RequestPurpose.ModifyExisting) {
                        var objecttypedefinitionIsPublic = def.Public ?? false;

                        // With edit rights, a definition matching the already-listed object id
                        // entry is skipped, so the fixed id entry stays as built.
                        if(rights.EditObjectEntry && p.FieldId == (int)dvStandardField.Object_ID && result.Contains(p)) {
                            continue;
                        } else {
                            var skipCondition = true;

                            // Without full detail rights, a definition is kept only when it is
                            // public and public details may be shown. A matching fixed entry that
                            // fails this test is removed from result. A new extended property that
                            // fails it is not removed here, but is also never added at the end of
                            // the loop, which applies the same rights test.
                            if (rights.ShowObjectDetails) {
                                skipCondition = false;
                            } else {
                                if (rights.ShowPublicObjectDetails && objecttypedefinitionIsPublic) {
                                    skipCondition = false;
                                } 
                            }

                            if (skipCondition && result.Contains(p)) {
                                result.Remove(p);
                                continue;
                            }
                        }
                    }

                    // Copies leave out Text-type extended fields entirely.
                    if (requestPurpose == GetObjectProperties.RequestPurpose.CopyExisting) {
                        if (def.Fieldtype.Fieldtypeid == (int)dvFieldtype.Text) {
                            continue;
                        }
                    }

                    // The fields objecttype, objecttypeid and objectid are handled above in the 
                    // 'fixed fields' section and are therefore not added as extended metadata
                    if (def.System && (def.Objecttypedefinitionid == 3 || def.Objecttypedefinitionid == 4))
                        continue;

                    // System definition 1 is kept only in one case. o must store a value for the
                    // AuthenticationConfigurationId definition of the definition's own type, that
                    // value must be a configuration id of the API authentication module class, and
                    // the request must be ModifyExisting by a local admin; it is then read-only.
                    // Every other combination skips the definition.
                    if (def.System && def.Objecttypedefinitionid == 1) {
                        var configurationObjecttypeDefinitions = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(def.Objecttype.Objecttypeid, true);
                        var authModConfigIdDefinition = configurationObjecttypeDefinitions.FirstOrDefault(f => f.Fieldname.EqualsIgnoreCase("AuthenticationConfigurationId"));
                        
                        if (o.ExNA != null && o.ExNA.Keys.Contains(authModConfigIdDefinition) && ((Extendednumericattributes)o.ExNA[authModConfigIdDefinition]).Value != null) {
                            var moduleId = (int)((Extendednumericattributes)o.ExNA[authModConfigIdDefinition]).Value;
                            var configurations = new BusinessAuthenticationModuleManagement(Session).AllAuthenticationModuleConfigurations;
                            var availableApiConfigIds = configurations.Where(am => am.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Api")).Select(am => am.Configurationid);
                            if (!availableApiConfigIds.Contains(moduleId)) {
                                continue;
                            } else {
                                if(requestPurpose == GetObjectProperties.RequestPurpose.ModifyExisting && ActiveUserSession.IsLocalAdmin) {
                                    p.ReadOnly = true;
                                } else {
                                    continue;
                                }
                            }
                        } else {
                            continue;
                        }
                    }

                    switch (def.Fieldname.ToUpper()) {
                        case "OBJ_DATECREATED":
                            // Setting UserLocked on the definition instance makes the lock check
                            // at the end of the loop mark the creation date read-only, except for
                            // NewObject and CopyExisting.
                            def.Lockstate = (int)dvFieldLockState.UserLocked;
                            break;
                        case "OBJ_USERCREATED":
                            // The creating user is skipped for copies and is otherwise read-only.
                            // OBJ_OBJECTTYPENAME, OBJ_USEREDITED and OBJ_DATEEDITED below follow
                            // the same rule.
                            if (requestPurpose == GetObjectProperties.RequestPurpose.CopyExisting) continue;
                            p.ReadOnly = true;
                            break;
                        case "OBJ_OBJECTTYPENAME":
                            switch (requestPurpose) {
                                case GetObjectProperties.RequestPurpose.CopyExisting:
                                    continue;
                                default:
                                    p.ReadOnly = true;
                                    break;
                            }
                            break;
                        case "OBJ_USEREDITED":
                        case "OBJ_DATEEDITED":
                            switch (requestPurpose) {
                                case GetObjectProperties.RequestPurpose.CopyExisting:
                                    continue;
                                default:
                                    if (requestPurpose == GetObjectProperties.RequestPurpose.PublicMetadata) {
                                        continue;
                                    } else {
                                        p.ReadOnly = true;
                                    }
                                    break;
                            }
                            break;
                    }

                    var fieldCategory = def.Category;

                    // we try to localize the category
                    if (fieldCategory.StartsWithIgnoreCase("&SYS") && fieldCategory.Length == 5) {
                        // A category of exactly five characters starting with &SYS, in any case,
                        // names a built-in category by its last digit. For example, "&SYS2"
                        // becomes the localized Voucher label, and the digits 0 through 7 each map
                        // to one label below. Any other digit, or any other category text, is used
                        // unchanged.
                        var catIdentifier = fieldCategory.Substring(4, 1);
                        switch (catIdentifier) {
                            case "0":
                                fieldCategory = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "DefaultFieldCategory");
                                break;
                            case "1":
                                fieldCategory = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Category");
                                break;
                            case "2":
                                fieldCategory = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Voucher");
                                break;
                            case "3":
                                fieldCategory = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Document");
                                break;
                            case "4":
                                fieldCategory = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Mail");
                                break;
                            case "5":
                                fieldCategory = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Validity");
                                break;
                            case "6":
                                fieldCategory = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "Transaction");
                                break;
                            case "7":
                                fieldCategory = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "DeleteFlagDetails");
                                break;
                        }
                    }

                    p.FieldName = fieldName;
                    p.FieldPrompt = def.Prompt;
                    // Definition values are merged onto the entry. Description and category
                    // replace the existing ones only when non-empty. Required and LookupValuesOnly
                    // can be switched on but never off, except that copies always drop the
                    // lookup-only limit. Visible changes only when Fieldhidden is set, and becomes
                    // false exactly when it equals 1.
                    p.FieldDescription = (String.IsNullOrEmpty(def.Description)) ? p.FieldDescription : def.Description;
                    p.Required = (p.Required == true) ? true : def.Required ?? false;
                    p.Category = (String.IsNullOrEmpty(fieldCategory)) ? p.Category : fieldCategory;
                    p.FieldFormat = def.Fieldformat;
                    p.LookupValuesOnly = (p.LookupValuesOnly == true) ? true : def.Valuelookup ?? false;
                    if (p.LookupValuesOnly && (requestPurpose == GetObjectProperties.RequestPurpose.CopyExisting)) {
                        p.LookupValuesOnly = false;
                    }
                    p.Visible = (def.Fieldhidden == null) ? p.Visible : def.Fieldhidden != 1 && true;

                    // Position is always replaced, by 0 when the definition has none, so a fixed
                    // field matched by a definition takes the definition's position.
                    p.Position = def.Position ?? 0;
                    p.MultiLine = p.MultiLine || def.Multiline == 1;
                    p.FieldLookupType = (dvFieldLookupType)def.Fieldlookuptype;
                    p.FieldLookupPluginName = def.Fieldlookuppluginname;
                    p.FieldLookupValueMapping = def.Fieldlookupvaluemapping;
                    p.FieldLookupPluginFilter = def.Fieldlookuppluginfilter;
                    p.FieldLookupPluginListener = def.Fieldlookuppluginlistener;
                    // Customfunctions is wrapped as a one-element array, even when it is null.
                    p.CustomFunctions = new string[] { def.Customfunctions };
                    p.CustomRenderer = def.Customrenderer;

                    if (requestPurpose == GetObjectProperties.RequestPurpose.Generator) {
                        p.ReadOnly = true;
                    }

                    // Predefined values hold one option per line. When the text is a single line
                    // naming a file that exists on the server, the file's lines become the options
                    // instead. Generator requests skip both the options and the lookup filter.
                    if (requestPurpose != GetObjectProperties.RequestPurpose.Generator && !(String.IsNullOrEmpty(def.Predefinedvalues))) {
                        p.LookupValues = def.Predefinedvalues.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                        if (p.LookupValues.Length == 1 && System.IO.File.Exists(p.LookupValues[0])) {
                            p.LookupValues = System.IO.File.ReadAllLines(p.LookupValues[0]);
                        }
                    }

                    // The lookup filter follows the same rule as predefined values: one entry per
                    // line, or the lines of the file named by a single line.
                    if (requestPurpose != GetObjectProperties.RequestPurpose.Generator && !(String.IsNullOrEmpty(def.Fieldlookupfilter))) {
                        p.FieldLookupFilter = def.Fieldlookupfilter.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                        if (p.FieldLookupFilter.Length == 1 && System.IO.File.Exists(p.FieldLookupFilter[0])) {
                            p.FieldLookupFilter = System.IO.File.ReadAllLines(p.FieldLookupFilter[0]);
                        }
                    }

                    if (String.IsNullOrEmpty(p.Category)) {
                        p.Category = LocalizedMessageHelper.GetFixedFieldPrompt(this.ActiveUserSession, "DefaultFieldCategory");
                    }

                    // A field with this exact, case-sensitive name always gets the authentication
                    // configuration lookup list, whatever its definition says.
                    if (p.FieldName == "AuthenticationConfigurationId") {
                        p.FieldLookupType = dvFieldLookupType.AuthenticationConfigurationList;
                    }

                    switch (def.Fieldtype.Fieldtypeid) {
                        // STRING,
                        case (int)dvFieldtype.String:
                        // Field type ids not listed below fall into this string branch through
                        // default. For NewObject and ChangeType, the value comes from the
                        // auto-calc expression when AutoCalcForNew is set, otherwise from the
                        // resolved default value. For every other purpose it is read from o's
                        // string attributes keyed by the definition, and only for entries with a
                        // positive FieldId.
                        default:
                            p.FieldType = "S";
                            if (requestPurpose == GetObjectProperties.RequestPurpose.NewObject || requestPurpose == GetObjectProperties.RequestPurpose.ChangeType) {

                                // AutoCalcForNew is a flag within Autocalc, so an expression
                                // without that flag falls back to the default value, and a blank
                                // default leaves the field empty.
                                if (!String.IsNullOrEmpty(def.Autocalcexpression) && ((Objecttypedefinition.AutoCalcMode)def.Autocalc).HasFlag(Objecttypedefinition.AutoCalcMode.AutoCalcForNew)) {
                                    p.FieldValueString = autoCalcProcessor.AutoCalcFieldValue(def) as String;
                                } else if (!String.IsNullOrEmpty(def.Defaultvalue)) {
                                    var objectSpecificDefaultValue = Business.DefaultValueProcessor.ProcessDefaultValue(def.Defaultvalue);
                                    if (objectSpecificDefaultValue != null) {
                                        p.FieldValueString = objectSpecificDefaultValue.ToString();
                                    }
                                }
                            } else if (p.FieldId > 0) {
                                if (o.ExSA != null && o.ExSA.ContainsKey(def)) {
                                    Extendedstringattributes ex = o.ExSA[def];
                                    if (ex.Value != null)
                                        p.FieldValueString = (string)ex.Value;
                                }
                            }
                            break;
                        case (int)dvFieldtype.Numeric:
                            p.FieldType = "N";
                            if (requestPurpose == GetObjectProperties.RequestPurpose.NewObject || requestPurpose == GetObjectProperties.RequestPurpose.ChangeType) {
                                int? pval = default(int?);
                                // The numeric, date, currency and bool defaults share this shape:
                                // an auto-calc result is cast, a default value is converted with
                                // Convert, and any exception from either step is swallowed,
                                // leaving the field without a value. Example: a numeric default
                                // resolving to "12" becomes 12, while one resolving to "abc"
                                // leaves FieldValueNumeric unset.
                                try {
                                    if (!String.IsNullOrEmpty(def.Autocalcexpression) && ((Objecttypedefinition.AutoCalcMode)def.Autocalc).HasFlag(Objecttypedefinition.AutoCalcMode.AutoCalcForNew)) {
                                        var r = autoCalcProcessor.AutoCalcFieldValue(def);
                                        if (r != null)
                                            pval = (int) r;
                                    } else if (!String.IsNullOrEmpty(def.Defaultvalue)) {
                                        pval = Convert.ToInt32(Business.DefaultValueProcessor.ProcessDefaultValue(def.Defaultvalue));
                                    }
                                } catch {
                                }

                                if (pval.HasValue && pval != default(int?)) p.FieldValueNumeric = pval.Value;
                            } else if (p.FieldId > 0) {
                                if (o.ExNA != null && o.ExNA.ContainsKey(def)) {
                                    Extendednumericattributes ex = o.ExNA[def];
                                    if (ex.Value != null)
                                        p.FieldValueNumeric = (int)ex.Value;
                                }
                            }
                            break;
                        case (int)dvFieldtype.Datetime:
                            p.FieldType = "D";
                            if (requestPurpose == GetObjectProperties.RequestPurpose.NewObject || requestPurpose == GetObjectProperties.RequestPurpose.ChangeType) {
                                DateTime? pval = default(DateTime?);
                                try {
                                    if (!String.IsNullOrEmpty(def.Autocalcexpression) && ((Objecttypedefinition.AutoCalcMode)def.Autocalc).HasFlag(Objecttypedefinition.AutoCalcMode.AutoCalcForNew)) {
                                        var r = autoCalcProcessor.AutoCalcFieldValue(def);
                                        if (r != null)
                                            pval = (DateTime)r;
                                    } else if (!String.IsNullOrEmpty(def.Defaultvalue)) {
                                        pval = Convert.ToDateTime(Business.DefaultValueProcessor.ProcessDefaultValue(def.Defaultvalue));
                                    }
                                } catch {
                                }

                                if (pval.HasValue && pval != default(DateTime?)) p.FieldValueDateTime = pval.Value;

                            } else if (p.FieldId > 0) {
                                if (o.ExDA != null && o.ExDA.ContainsKey(def)) {
                                    Extendeddatetimeattributes ex = o.ExDA[def];
                                    if (ex.Value != null)
                                        p.FieldValueDateTime = (DateTime)ex.Value;
                                }
                            }
                            break;
                        case (int)dvFieldtype.Currency:
                            p.FieldType = "C";
                            if (requestPurpose == GetObjectProperties.RequestPurpose.NewObject || requestPurpose == GetObjectProperties.RequestPurpose.ChangeType) {
                                double? pval = default(double?);
                                try {
                                    if (!String.IsNullOrEmpty(def.Autocalcexpression) && ((Objecttypedefinition.AutoCalcMode)def.Autocalc).HasFlag(Objecttypedefinition.AutoCalcMode.AutoCalcForNew)) {
                                        var r = autoCalcProcessor.AutoCalcFieldValue(def);
                                        if (r != null)
                                            pval = (double)r;
                                    } else if (!String.IsNullOrEmpty(def.Defaultvalue)) {
                                        pval = Convert.ToDouble(Business.DefaultValueProcessor.ProcessDefaultValue(def.Defaultvalue));
                                    }
                                } catch {
                                }

                                if (pval.HasValue) p.FieldValueCurrency = pval.Value;
                            } else if (p.FieldId > 0) {
                                if (o.ExCA != null && o.ExCA.ContainsKey(def)) {
                                    Extendedcurrencyattributes ex = o.ExCA[def];
                                    if (ex.Value != null)
                                        p.FieldValueCurrency = (double)ex.Value;
                                }
                            }
                            break;
                        case (int)dvFieldtype.Bool:
                            p.FieldType = "B";
                            if (requestPurpose == GetObjectProperties.RequestPurpose.NewObject || requestPurpose == GetObjectProperties.RequestPurpose.ChangeType) {
                                bool? pval = default(bool?);
                                try {
                                    if (!String.IsNullOrEmpty(def.Autocalcexpression) && ((Objecttypedefinition.AutoCalcMode)def.Autocalc).HasFlag(Objecttypedefinition.AutoCalcMode.AutoCalcForNew)) {
                                        var r = autoCalcProcessor.AutoCalcFieldValue(def);
                                        if (r != null) pval = (bool)r;
                                    } else if (!String.IsNullOrEmpty(def.Defaultvalue)) {
                                        pval = Convert.ToBoolean(Business.DefaultValueProcessor.ProcessDefaultValue(def.Defaultvalue));
                                    }
                                } catch {
                                }

                                if (pval.HasValue) p.FieldValueBool = pval.Value;
                            } else if (p.FieldId > 0) {
                                if (o.ExBA != null && o.ExBA.ContainsKey(def)) {
                                    Extendedboolattributes ex = o.ExBA[def];
                                    if (ex.Value != null)
                                        p.FieldValueBool = (bool)ex.Value;
                                }
                            }
                            break;
                        case (int)dvFieldtype.Text:
                            p.FieldType = "T";
                            if (requestPurpose == GetObjectProperties.RequestPurpose.NewObject || requestPurpose == GetObjectProperties.RequestPurpose.ChangeType) {
                                if (!String.IsNullOrEmpty(def.Autocalcexpression) && ((Objecttypedefinition.AutoCalcMode)def.Autocalc).HasFlag(Objecttypedefinition.AutoCalcMode.AutoCalcForNew)) {
                                    p.FieldValueString = autoCalcProcessor.AutoCalcFieldValue(def) as String;
                                } else if (!String.IsNullOrEmpty(def.Defaultvalue)) {
                                    var objectSpecificDefaultValue = Business.DefaultValueProcessor.ProcessDefaultValue(def.Defaultvalue);
                                    if (objectSpecificDefaultValue != null) {
                                        p.FieldValueString = objectSpecificDefaultValue.ToString();
                                    }
                                }
                            } else if (p.FieldId > 0) {
                                // For existing objects, a text definition of the encoded lookup
                                // type has its value replaced by a fixed mask whenever o holds an
                                // attribute for it, even one whose value is null.
                                if (o.ExTA != null && o.ExTA.ContainsKey(def)) {
                                    Extendedtextattributes ex = o.ExTA[def];
                                    if (ex.Value != null)
                                        p.FieldValueString = (string)ex.Value;

                                    // this definition is an encoded text field, and we want to mask the 
                                    // value for the client
                                    if(def.Fieldlookuptype == (int)dvFieldLookupType.EncodedTextField) {
                                        p.FieldValueString = "●●●●●●●●●●";
                                    }
                                }
                            }
                            break;
                    }

                    if (p.FieldId > 0) {
                        // An entry already marked read-only stays read-only; otherwise editing
                        // follows EditObjectDetails. Entries with FieldId 0 or below are neither
                        // re-flagged nor added here.
                        p.ReadOnly = p.ReadOnly ? p.ReadOnly : !rights.EditObjectDetails;
                        // Entries are added here only for Generator, or when the caller may see
                        // full details, or when this definition is public and public details are
                        // allowed.
                        if (requestPurpose == GetObjectProperties.RequestPurpose.Generator || rights.ShowObjectDetails || (rights.ShowPublicObjectDetails && (def.Public ?? false))) {
                            result.Add(p);
                        }
                    }

                    switch (requestPurpose) {
                        case GetObjectProperties.RequestPurpose.NewObject:
                        case GetObjectProperties.RequestPurpose.CopyExisting:
                            break;
                        default:
                            // Lock states are applied after the Add, and since result holds the
                            // same instance, the listed entry becomes read-only too. UserLocked
                            // fields stay editable for new objects and copies, while AlwaysLocked
                            // fields stay editable only for copies.
                            if (def.Lockstate == (int)dvFieldLockState.UserLocked) {
                                p.ReadOnly = true;
                            }
                            break;
                    }

                    if (requestPurpose != GetObjectProperties.RequestPurpose.CopyExisting) {
                        if (def.Lockstate == (int)dvFieldLockState.AlwaysLocked) {
                            p.ReadOnly = true;
                        }
                    }
                }
            }

            // Api results keep insertion order, with fixed fields first and then extended ones.
            // Every other purpose is sorted by upper-cased category and then Position.
            if (requestPurpose == GetObjectProperties.RequestPurpose.Api) {
                return result;
            }

            return result.OrderBy(x => x.Category.ToUpper()).ThenBy(x => x.Position).ToList();
        }
        /// <summary>
        /// Returns the modified (or also new created) Objects, which 
        /// contains the metadata, as was specified in the 
        /// given dvObjectProperties list
        /// </summary>
        internal Objects GetObjectFromPropertyList(Object sender, IList<dvObjectProperty> objectPropertyList) {
            Objects o = null;
            int objecttypeId = 0;
            IEnumerable<dvObjectProperty> pList;

            // A null or empty list is rejected before any lookup runs.
            if (objectPropertyList == null || objectPropertyList.Count == 0) {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectProperties", "SetObjectProperties_InvalidDataFormatException_NoData");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
            }

            /*** Find objecttypeId ***/
            pList = objectPropertyList.Where(oProp => oProp.FieldId == (int)(dvStandardField.Object_Objecttype) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Objecttype.GetStringValue()));
            if (pList != null && pList.Count() == 1) { // objecttype hat to be uniquely defined
                dvObjectProperty p = pList.First();
                // With no unique objecttype entry, or one without a numeric value, objecttypeId
                // stays 0, and the type and its definitions are looked up for 0.
                objecttypeId = (p.FieldValueNumeric != null) ? (int)p.FieldValueNumeric.Value : 0;
            }

            // The type and its definitions are fetched before it is known whether the object
            // exists, because extended entries are matched against these definitions in both
            // cases.
            Objecttypes ot = Business.ObjectTypes.GetObjectType(objecttypeId);
            IList<Objecttypedefinition> definitions = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(objecttypeId, true);
            /*** Find objectId ***/
            pList = objectPropertyList.Where(oProp => oProp.FieldId == (int)(dvStandardField.Object_ID) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_ID.GetStringValue()));

            // An object might already exist...
            if (pList != null && pList.Count() == 1) { // OBJ_OBJECTID has to be uniquely defined
                dvObjectProperty p = pList.First();

                // Only a unique id entry with a value above 0 loads an existing object. A null or
                // non-positive id, such as GetObjectPropertyList emits for unsaved objects, leads
                // to the new-object branch.
                if (p.FieldValueNumeric != null && p.FieldValueNumeric.Value > 0) {
                    o = Session.Get<Objects>(p.FieldValueNumeric);

                    // If we could not get the object of given objectId, we throw an Exception
                    if (o == null) {
                        var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectProperties", "SetObjectProperties_ObjectNotFoundException", p.FieldValueNumeric);
                        throw new cyravik.Contract.Exceptions.ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
                    }

                    // Outside ChangeTypeService, the supplied type must match the stored one. A
                    // type change is the only caller allowed to send a different type for an
                    // existing id.
                    if (!(sender is ChangeTypeService)) {
                        // check for objectId and supplied objecttypeId do not match ...
                        if (o.Objecttype != objecttypeId) {
                            var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectProperties", "SetObjectProperties_InvalidOperationException", p.FieldValueNumeric);
                            throw new cyravik.Contract.Exceptions.InvalidOperationException(ActiveUserSession.Userloginname, msg);
                        }
                    }

                    // Loads the lazy ExA collection now, while o is still attached. It is read in
                    // the extended-field loop below, and the Session.Clear at the end detaches o.
                    NHibernateUtil.Initialize(o.ExA);
                }
            }

            // ... or we assume that we are dealing at this time with a new Object
            if (o == null) {
                o = new Objects();
                o.Objecttype = objecttypeId;
                // A new object gets the requested type, the current local time as its creation
                // date, and the request's system reference. A dated OBJ_DATECREATED entry in the
                // list can still replace the creation date.
                o.Datecreated = DateTime.Now;

                o.Systemreference = ValidatedRequestContext.SystemReferenceId;

                // Add default fields ...

                IList<dvObjectProperty> objectDefaultPropertyList = GetObjectPropertyList(o, GetObjectProperties.RequestPurpose.NewObject);

                // ... but only those which are not allready given
                var defaultPropertyRest = objectDefaultPropertyList.Where(x => !objectPropertyList.ToList().Exists(y => ((y.FieldId == x.FieldId) || y.FieldName.EqualsIgnoreCase(x.FieldName))));
                // Defaults for a new object come from the NewObject property list, and only those
                // whose FieldId and FieldName both match no caller entry are appended. The
                // caller's list itself grows, so it holds the defaults after the call.
                foreach (var op in defaultPropertyRest) {
                    objectPropertyList.Add(op);
                }
            }

            IEnumerable<Objecttypedefinition> oDefinition;
            Objecttypedefinition oDef;
            bool isValidType = false;
            // Entries are applied in list order, so a later entry for the same field overwrites an
            // earlier one. Standard fields are matched by FieldId or by case-insensitive
            // FieldName.
            foreach (dvObjectProperty oProp in objectPropertyList) {
                // Skip objecttype and objecttypeId 
                // because they were already evaluated ...
                if (oProp.FieldId == (int)(dvStandardField.Object_ID) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_ID.GetStringValue()))
                    continue;

                // always take objectID as parameter if there is any of this information
                // objectType MUST be the same as the objectID tagert type, otherwise the
                // method will throw an InvalidOperationException
                if (oProp.FieldId != default(int) || !String.IsNullOrEmpty(oProp.FieldName)) {
                    // Entries with neither a FieldId nor a FieldName are ignored. String fields
                    // are copied exactly as given, including null.
                    if (oProp.FieldId == (int)(dvStandardField.Object_Name) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Name.GetStringValue())) {
                        o.Name = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Description) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Description.GetStringValue())) {
                        o.Description = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Barcode) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Barcode.GetStringValue())) {
                        o.Barcode = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Documenttype) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Documenttype.GetStringValue())) {
                        o.Documenttype = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Externalvouchernumber) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Externalvouchernumber.GetStringValue())) {
                        o.Externalvouchernumber = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Mailbcc) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Mailbcc.GetStringValue())) {
                        o.Mailbcc = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Mailcc) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Mailcc.GetStringValue())) {
                        o.Mailcc = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Mailfrom) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Mailfrom.GetStringValue())) {
                        o.Mailfrom = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Mailmessageid) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Mailmessageid.GetStringValue())) {
                        o.Mailmessageid = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Mailsubject) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Mailsubject.GetStringValue())) {
                        o.Mailsubject = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Mailto) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Mailto.GetStringValue())) {
                        o.Mailto = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Transactionkey) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Transactionkey.GetStringValue())) {
                        o.Transactionkey = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Transactiontype) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Transactiontype.GetStringValue())) {
                        o.Transactiontype = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Vouchernumber) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Vouchernumber.GetStringValue())) {
                        o.Vouchernumber = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Vouchertype) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Vouchertype.GetStringValue())) {
                        o.Vouchertype = oProp.FieldValueString;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_DateCreated) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_DateCreated.GetStringValue())) {
                        // The creation date and the document date keep their current value when
                        // the entry has no date. The other date fields below are always
                        // overwritten, so a null clears them.
                        o.Datecreated = (oProp.FieldValueDateTime != null) ? oProp.FieldValueDateTime.Value : o.Datecreated;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Documentdate) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Documentdate.GetStringValue())) {
                        o.Documentdate = (oProp.FieldValueDateTime != null) ? (Nullable<DateTime>)oProp.FieldValueDateTime.Value : o.Documentdate;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Mailsenddate) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Mailsenddate.GetStringValue())) {
                        o.Mailsenddate = oProp.FieldValueDateTime;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Validfrom) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Validfrom.GetStringValue())) {
                        o.Validfrom = oProp.FieldValueDateTime;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Validuntil) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Validuntil.GetStringValue())) {
                        o.Validuntil = oProp.FieldValueDateTime;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Voucherdate) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Voucherdate.GetStringValue())) {
                        o.Voucherdate = oProp.FieldValueDateTime;
                    } else if (oProp.FieldId == (int)(dvStandardField.Object_Parentobject) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Parentobject.GetStringValue())) {
                        // A parent entry without a value leaves Parentobject unchanged.
                        if (oProp.FieldValueNumeric.HasValue) {
                            o.Parentobject = oProp.FieldValueNumeric.Value;
                        }
                    } else if (oProp.FieldId > 0 || (oProp.FieldId == 0 && !oProp.FieldName.StartsWithIgnoreCase("obj."))) {

                        #region ***EXTENDED***

                        // Remaining entries count as extended fields when FieldId is positive, or
                        // when FieldId is 0 and the name does not start with "obj." in any case. A
                        // definition of the object's type must match by id or name exactly once.
                        // No match, or more than one, logs a warning and skips the value.
                        oDefinition = definitions.Where(otd => (otd.Objecttypedefinitionid == oProp.FieldId || otd.Fieldname.EqualsIgnoreCase(oProp.FieldName)));
                        if (oDefinition.Count() == 1) {
                            oDef = oDefinition.First();
                            isValidType = false;

                            // A missing FieldType is rejected, with the field name and "n.a."
                            // passed into the message.
                            if (String.IsNullOrEmpty(oProp.FieldType)) {
                                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectProperties", "SetObjectProperties_InvalidDataFormatException", oProp.FieldName, "n.a.");
                                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
                            }

                            // The type letter must agree with the storage table of the
                            // definition's field type: "S" string, "T" text, "N" numeric, "D"
                            // datetime, "C" currency and "B" bool attributes. Any other letter
                            // leaves isValidType false and is rejected too. For example, "N" sent
                            // for a string definition throws InvalidDataFormatException.
                            switch (oProp.FieldType.ToUpper()) {
                                case "S":
                                    isValidType = (oDef.Fieldtype.Table.Equals("dwadmin.extendedstringattributes", StringComparison.CurrentCultureIgnoreCase));
                                    break;
                                case "T":
                                    isValidType = (oDef.Fieldtype.Table.Equals("dwadmin.extendedtextattributes", StringComparison.CurrentCultureIgnoreCase));
                                    break;
                                case "N":
                                    isValidType = (oDef.Fieldtype.Table.Equals("dwadmin.extendednumericattributes", StringComparison.CurrentCultureIgnoreCase));
                                    break;
                                case "D":
                                    isValidType = (oDef.Fieldtype.Table.Equals("dwadmin.extendeddatetimeattributes", StringComparison.CurrentCultureIgnoreCase));
                                    break;
                                case "C":
                                    isValidType = (oDef.Fieldtype.Table.Equals("dwadmin.extendedcurrencyattributes", StringComparison.CurrentCultureIgnoreCase));
                                    break;
                                case "B":
                                    isValidType = (oDef.Fieldtype.Table.Equals("dwadmin.extendedboolattributes", StringComparison.CurrentCultureIgnoreCase));
                                    break;
                            }

                            if (!isValidType) {
                                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectProperties", "SetObjectProperties_InvalidDataFormatException", oProp.FieldName, oProp.FieldType);
                                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
                            }

                            #region check if all extended fields are initialized

                            // All six typed dictionaries are created on first use, so the branches
                            // below can index and add without null checks.
                            if (o.ExBA == null) o.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>();
                            if (o.ExCA == null) o.ExCA = new Dictionary<Objecttypedefinition, Extendedcurrencyattributes>();
                            if (o.ExDA == null) o.ExDA = new Dictionary<Objecttypedefinition, Extendeddatetimeattributes>();
                            if (o.ExNA == null) o.ExNA = new Dictionary<Objecttypedefinition, Extendednumericattributes>();
                            if (o.ExSA == null) o.ExSA = new Dictionary<Objecttypedefinition, Extendedstringattributes>();
                            if (o.ExTA == null) o.ExTA = new Dictionary<Objecttypedefinition, Extendedtextattributes>();
                            #endregion

                            // When o already has an attribute for this definition, its value is
                            // replaced in place, and an empty string or null removes it from the
                            // typed dictionary. Otherwise a new attribute linked to o and the
                            // definition is added, but only for a non-empty value, so empty input
                            // never creates an entry.
                            if (o.ExA.ContainsKey(oDef.Objecttypedefinitionid)) {
                                switch (oProp.FieldType.ToUpper()) {
                                    case "S":
                                        ((Extendedstringattributes)o.ExSA[oDef]).Value = oProp.FieldValueString;
                                        if (String.IsNullOrEmpty(oProp.FieldValueString)) {
                                            o.ExSA.Remove(oDef);
                                        }
                                        break;
                                    case "T":
                                        ((Extendedtextattributes)o.ExTA[oDef]).Value = oProp.FieldValueString;
                                        if (String.IsNullOrEmpty(oProp.FieldValueString)) {
                                            o.ExTA.Remove(oDef);
                                        }
                                        break;
                                    case "N":
                                        ((Extendednumericattributes)o.ExNA[oDef]).Value = oProp.FieldValueNumeric;
                                        if (oProp.FieldValueNumeric == null) {
                                            o.ExNA.Remove(oDef);
                                        }
                                        break;
                                    case "D":
                                        ((Extendeddatetimeattributes)o.ExDA[oDef]).Value = oProp.FieldValueDateTime;
                                        if (oProp.FieldValueDateTime == null) {
                                            o.ExDA.Remove(oDef);
                                        }
                                        break;
                                    case "C":
                                        ((Extendedcurrencyattributes)o.ExCA[oDef]).Value = oProp.FieldValueCurrency;
                                        if (oProp.FieldValueCurrency == null) {
                                            o.ExCA.Remove(oDef);
                                        }
                                        break;
                                    case "B":
                                        ((Extendedboolattributes)o.ExBA[oDef]).Value = oProp.FieldValueBool;
                                        if (oProp.FieldValueBool == null) {
                                            o.ExBA.Remove(oDef);
                                        }
                                        break;
                                }
                            } else {
                                switch (oProp.FieldType.ToUpper()) {
                                    case "S":
                                        if (!String.IsNullOrEmpty(oProp.FieldValueString)) {
                                            o.ExSA.Add(
                                                oDef,
                                                new Extendedstringattributes {
                                                    Object = o,
                                                    Objecttypedefinition = oDef,
                                                    Value = oProp.FieldValueString
                                                }
                                            );
                                        }
                                        break;
                                    case "T":
                                        if (!String.IsNullOrEmpty(oProp.FieldValueString)) {
                                            o.ExTA.Add(
                                                oDef,
                                                new Extendedtextattributes {
                                                    Object = o,
                                                    Objecttypedefinition = oDef,
                                                    Value = oProp.FieldValueString
                                                }
                                            );
                                        }
                                        break;
                                    case "N":
                                        if (oProp.FieldValueNumeric != null) {
                                            o.ExNA.Add(
                                                oDef,
                                                new Extendednumericattributes {
                                                    Object = o,
                                                    Objecttypedefinition = oDef,
                                                    Value = oProp.FieldValueNumeric.Value
                                                }
                                            );
                                        }
                                        break;
                                    case "D":
                                        if (oProp.FieldValueDateTime != null) {
                                            o.ExDA.Add(
                                                oDef,
                                                new Extendeddatetimeattributes {
                                                    Object = o,
                                                    Objecttypedefinition = oDef,
                                                    Value = oProp.FieldValueDateTime.Value
                                                }
                                            );
                                        }
                                        break;
                                    case "C":
                                        if (oProp.FieldValueCurrency != null) {
                                            o.ExCA.Add(
                                                oDef,
                                                new Extendedcurrencyattributes {
                                                    Object = o,
                                                    Objecttypedefinition = oDef,
                                                    Value = oProp.FieldValueCurrency.Value
                                                }
                                            );
                                        }
                                        break;
                                    case "B":
                                        if (oProp.FieldValueBool != null) {
                                            o.ExBA.Add(
                                                oDef,
                                                new Extendedboolattributes {
                                                    Object = o,
                                                    Objecttypedefinition = oDef,
                                                    Value = oProp.FieldValueBool.Value
                                                }
                                            );
                                        }
                                        break;
                                }
                            }
                        } else {
                            aku.WarnFormat("SetObjectProperties: Unknown property passed. Could not find field '{0}' with ID {1}. Field value skipped.", oProp.FieldName, oProp.FieldId);
                        }

                        #endregion ***EXTENDED***

                    }

                } // IF ASSERT OBJECT PROPERTIY LIST CONTENT

            }
            // Session.Clear evicts every instance from the NHibernate session and discards its
            // pending changes. The returned object, loaded or new, is therefore detached, and
            // edits to it are not written by this session's flush.
            Session.Clear();
            return o;
        }

        /// <summary>
        /// Copies the values of the object id and object type entries onto objectToSave, matched by
        /// FieldId or case-insensitive name. A later matching entry overwrites an earlier one, and
        /// a matching entry with a null numeric value throws on the cast.
        /// </summary>
        internal void AddCoreDataForChangeType(IList<dvObjectProperty> objectPropertyList, Objects objectToSave) {
            foreach (dvObjectProperty oProp in objectPropertyList) {
                if (oProp.FieldId == (int)(dvStandardField.Object_ID) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_ID.GetStringValue())) {
                    objectToSave.Objectid = (Int32)oProp.FieldValueNumeric;
                } else if (oProp.FieldId == (int)(dvStandardField.Object_Objecttype) || oProp.FieldName.EqualsIgnoreCase(dvStandardField.Object_Objecttype.GetStringValue())) {
                    objectToSave.Objecttype = (Int32)oProp.FieldValueNumeric;
                }
            }
        }

        /// <summary>
        /// Builds the Generator property list for o and serializes it with ServiceStack's ToJson.
        /// That list includes hidden fields such as the type id and file size, and adds extended
        /// fields without the detail-rights test.
        /// </summary>
        public string GetObjectMetadataDump(Objects o) {
            var metadata = this.GetObjectPropertyList(o, GetObjectProperties.RequestPurpose.Generator);
            var result = metadata.ToJson();
            return result;
        }

        /// <summary>
        /// Copies values from mergeList into resultList, entry by entry. Each result entry takes
        /// the first merge entry with the same FieldName and FieldType, both compared
        /// case-insensitively, and entries whose FieldId is in fieldsToSkip are left alone. With
        /// dontChangeExistingValues, each typed value is filled only when the target is null (or
        /// empty, for strings); otherwise all five values are overwritten, nulls included. Example:
        /// target "A" and source "B" stay "A" with the flag and become "B" without it.
        /// </summary>
        internal void MergePropertyList(IList<dvObjectProperty> resultList, IList<dvObjectProperty> mergeList, List<int> fieldsToSkip, bool dontChangeExistingValues) {
            foreach (var property in resultList) {
                if (fieldsToSkip != null && fieldsToSkip.Contains(property.FieldId))
                    continue;

                var matchingProperty = mergeList.Where(x => x.FieldName.Equals(property.FieldName, StringComparison.CurrentCultureIgnoreCase) && x.FieldType.Equals(property.FieldType, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                if (matchingProperty != null) {
                    if (!dontChangeExistingValues || property.FieldValueBool == null)
                        property.FieldValueBool = matchingProperty.FieldValueBool;
                    if (!dontChangeExistingValues || property.FieldValueCurrency == null)
                        property.FieldValueCurrency = matchingProperty.FieldValueCurrency;
                    if (!dontChangeExistingValues || property.FieldValueDateTime == null)
                        property.FieldValueDateTime = matchingProperty.FieldValueDateTime;
                    if (!dontChangeExistingValues || property.FieldValueNumeric == null)
                        property.FieldValueNumeric = matchingProperty.FieldValueNumeric;
                    if (!dontChangeExistingValues || String.IsNullOrEmpty(property.FieldValueString))
                        property.FieldValueString = matchingProperty.FieldValueString;
                }
            }
        }

        /// <summary>
        /// Fills the new type's property list from the old object's list. Object type and type-name
        /// entries are skipped so the new type's own values survive, and values already in the new
        /// list are only filled where they are empty.
        /// </summary>
        internal void GeneratePropertyListForChangeTypeOperation(IList<dvObjectProperty> oldPropertyList, IList<dvObjectProperty> changeTypePropertyList) {
            MergePropertyList(changeTypePropertyList, oldPropertyList, new List<int> { (int)dvStandardField.Object_Objecttype, (int)dvStandardField.Object_ObjecttypeName }, true);
        }

        /// <summary>
        /// Collects the values of the requested key fields from the ModifyExisting property list of
        /// o. Only fields in that list, and so only fields the stored rights let through, can be
        /// found.
        /// </summary>
        internal Dictionary<string, string> GetKeyFieldsDictionaryForObject(Objects o, List<string> keyFields) {
            Dictionary<string, string> result = new Dictionary<string, string>();

            IList<dvObjectProperty> objectPropertyList = GetObjectPropertyList(o, GetObjectProperties.RequestPurpose.ModifyExisting);
            foreach (dvObjectProperty p in objectPropertyList) {
                string fieldName = p.FieldName.ToUpper();

                // Names are upper-cased, and a leading OBJ_ becomes OBJ., so OBJ_NAME is matched
                // as OBJ.NAME. keyFields must use that upper-case form, because List.Contains
                // compares exactly.
                if (fieldName.StartsWith("OBJ_")) fieldName = "OBJ." + fieldName.Substring(4);
                string fieldType = p.FieldType.ToUpper();
                if (keyFields.Contains(fieldName)) {
                    // Values are turned into strings with ToString under the current culture, so
                    // dates and currency amounts depend on it. A null value is stored as null, and
                    // a field listed twice keeps its last value.
                    switch (fieldType) {
                        case "B":
                            result[fieldName] = p.FieldValueBool == null ? null : p.FieldValueBool.Value.ToString();
                            break;
                        case "C":
                            result[fieldName] = p.FieldValueCurrency == null ? null : p.FieldValueCurrency.Value.ToString();
                            break;
                        case "D":
                            result[fieldName] = p.FieldValueDateTime == null ? null : p.FieldValueDateTime.Value.ToString();
                            break;
                        case "N":
                            result[fieldName] = p.FieldValueNumeric == null ? null : p.FieldValueNumeric.Value.ToString();
                            break;
                        default:
                            result[fieldName] = p.FieldValueString;
                            break;
                    }
                }
            }

            return result;
        }

        public enum ObjectPropertyListMode {
            Display,
            MetadataGenerator
        }
    }
}
