/*
 * Runs and stores searches over document objects. GetQueryResultSet maps an incoming query to a
 * Constr entity and sends it by its Constrainttype code to a simple LIKE search, a full-text index
 * query, an advanced rule-based query or a workspace quicksearch. Entity results get their access
 * rights adjusted and are then mapped to DTOs. The remaining methods list, save and delete a
 * user's stored queries (Usersandqueries rows, with a linked Constr for advanced queries) through
 * the shared NHibernate Session. Every saved-query write checks the owner object against the
 * active session's system reference and, for non-admins, the session's user and group ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Search;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using Constr = cyravik.Data.Dal.Constr;
using Constritems = cyravik.Data.Dal.Constritems;
using Objects = cyravik.Data.Dal.Objects;
using AccessRights = cyravik.Contract.Common.AccessRights;
using QueryException = cyravik.Contract.Exceptions.QueryException;
namespace cyravik.Services.SearchFunctions
{ 
    /// <summary>
    /// Business Search.
    /// </summary>
    internal class BusinessSearch : BusinessBase
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the BusinessSearch class.
        /// </summary>
        internal BusinessSearch(BusinessContext context)
            : base(context)
        {
        }
        #endregion

        /// <summary>
        /// Returns one page of results and sets totalItemCount through the out parameter. Each
        /// branch either fills dbResultSet or returns DTOs directly. A Constrainttype that matches
        /// no branch leaves the list empty and the count at 0, so an empty DTO list is returned
        /// rather than an error.
        /// </summary>
        internal IList<Contract.Dto.dtoObjectsBase> GetQueryResultSet(GetQueryResultSet request, out int totalItemCount)
        {
            // Starts empty so the access-rights loop and the final mapping also work when no
            // branch fills it.
            IList<Objects> dbResultSet = new List<Objects>();
            IList<Objecttypes> definedOtList = new List<Objecttypes>();
            totalItemCount = 0;

            try
            {
                // Converts the contract DTO to the data-layer Constr, because the search helpers
                // below work on entities. The type codes are then compared with ==, which is
                // ordinal and case-sensitive, so "d" matches no branch.
                Constr dbConstrRequest = StaticObjects.AutoMapperInstance.Map<Contract.Dto.dtoConstr, Constr>(request.QueryDetails);
                // Only object types whose type identifier is "D" are searched here. Each one is
                // copied into definedOtList, which is then passed to the simple search.
                if (dbConstrRequest.Constrainttype == "D")
                {
                    IEnumerable<Objecttypes> availableOts = Business.ObjectTypes.GetObjectTypesByTypeIdentifier(new string[] { "D"});
                    foreach (Objecttypes availableOt in availableOts)
                    {
                        definedOtList.Add(availableOt);
                    }
                    dbResultSet = GetSimpleQueryResultSet(dbConstrRequest, definedOtList, request.ResultSortConditions, request.PageSize, request.PageNumber, out totalItemCount);
                }
                // This branch uses the same "D" object type set as above but runs it through the
                // full-text index. It returns its DTOs directly, so it skips
                // FixAccessRightsForSystemRestrictedDocs and the AutoMapper step at the end.
                if (dbConstrRequest.Constrainttype == "A")
                {
                    IEnumerable<Objecttypes> availableOts = Business.ObjectTypes.GetObjectTypesByTypeIdentifier(new string[] { "D" });
                    foreach (Objecttypes availableOt in availableOts)
                    {
                        definedOtList.Add(availableOt);
                    }
                    return Business.IndexQuery.RunFulltextQuery(dbConstrRequest, definedOtList, request.ResultSortConditions, request.PageSize, request.PageNumber, out totalItemCount);
                }
                // "S" runs the simple search over every object type that GetObjectTypes returns,
                // not only the "D" ones.
                if (dbConstrRequest.Constrainttype == "S")
                {
                    definedOtList = Business.ObjectTypes.GetObjectTypes();
                    dbResultSet = GetSimpleQueryResultSet(dbConstrRequest, definedOtList, request.ResultSortConditions, request.PageSize, request.PageNumber, out totalItemCount);
                }
                // "F" and "I" run a full-text query over all object types and return straight
                // away, like the "A" branch.
                if (dbConstrRequest.Constrainttype == "F" || dbConstrRequest.Constrainttype == "I")
                {
                    definedOtList = Business.ObjectTypes.GetObjectTypes();
                    return Business.IndexQuery.RunFulltextQuery(dbConstrRequest, definedOtList, request.ResultSortConditions, request.PageSize, request.PageNumber, out totalItemCount);

                }
                // Advanced queries pass the validated request's system reference as the override.
                // GetAdvancedQueryResults therefore replaces constr.Systemreference with it
                // whenever that value is positive.
                if (dbConstrRequest.Constrainttype == "Q" || dbConstrRequest.Constrainttype == "P")
                {
                    dbResultSet = GetAdvancedQueryResults(dbConstrRequest, request.ResultSortConditions, request.PageSize, request.PageNumber, out totalItemCount, ValidatedRequestContext.SystemReferenceId);
                }
                // Only Constraintname is passed on here, as the quicksearch text. The other Constr
                // fields are ignored.
                if (dbConstrRequest.Constrainttype == "W")
                {
                    dbResultSet = Business.MyWorkspace.GetMyWorkspaceQuicksearchResults(dbConstrRequest.Constraintname, request.PageSize, request.PageNumber, request.ResultSortConditions, out totalItemCount);
                }
            }
            catch (Exception ex)
            {
                // The failure is recorded through aku. It is then rethrown with "throw;", which
                // keeps the original exception type and stack trace for the caller.
                aku.Error("Error running query.", ex);
                throw;
            }

            // Each entity is adjusted in place before mapping, so the DTOs carry the corrected
            // access rights.
            foreach(var item in dbResultSet)
            {
                clsHelper.FixAccessRightsForSystemRestrictedDocs(item);
            }

            return StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<Contract.Dto.dtoObjectsBase>>(dbResultSet);
        }
        /// <summary>
        /// Runs a structured query against one object type. The steps are: resolve the type, check
        /// that the current user can access it, expand default values in the constraint items,
        /// apply the system reference override, then run the query. Types with identifier "E" go to
        /// external providers; all others go through criteria and rule-based security.
        /// overrideSystemreference is also passed to GetResultSetForCriteria. The Constr is changed
        /// in place (item values and Systemreference), so the caller's object reflects these edits
        /// afterwards.
        /// </summary>
        internal IList<Objects> GetAdvancedQueryResults(Constr constr, List<dvSort> sortConditions, int pageSize, int pageNumber, out int totalItemCount, int overrideSystemreference = 0)
        {
            Objecttypes ot = null;
            try
            {
                // Any exception from the lookup is replaced by ObjecttypeNotFoundException, so the
                // caller never sees the underlying lookup error.
                ot = Business.ObjectTypes.GetObjectType(constr.Objecttype);
            }
            catch
            {
                Throw<ObjecttypeNotFoundException>("GetAdvancedQueryResults", null);
            }

            // The accessibility filter applies only when the code runs in UserContext. In any
            // other execution context FilterObjectTypes receives false and filters by id alone.
            Contract.Operations.Configuration.GetObjecttypes getOts = new Contract.Operations.Configuration.GetObjecttypes()
            {
                FilterByAccessibilityByCurrentUser = ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext,
                FilterById = constr.Objecttype
            };
            var temp = Business.ObjectTypes.FilterObjectTypes(getOts);
            List<Objecttypes> accesibleOtFilter = temp.ToList();
            // The requested type must appear in the filtered list. For example, if
            // constr.Objecttype is 12 and the user cannot access type 12, the filter returns
            // nothing, Exists is false, and InsufficientAccessRightsException is thrown with the
            // type id and login name.
            if ( accesibleOtFilter == null || accesibleOtFilter.Exists(tmpOt => tmpOt.Objecttypeid.Equals(ot.Objecttypeid)) == false)
            {
                LocalizedServerMessage accessDenied;
                accessDenied = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetAdvancedQueryResults", "GetAdvancedQueryResults_InsufficientAccessRightsException", constr.Objecttype, ActiveUserSession.Userloginname);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, accessDenied);
            }

            #region Process default values of query string items

            try
            {
                // A null item collection is allowed; the expansion step is then skipped.
                if(constr.Constritems != null)
                {
                    foreach (var item in constr.Constritems)
                    {
                        // Each item's Value is overwritten with the processed default, converted
                        // to a string. A fresh processor is built for each item with the active
                        // session. If any item fails, the error is logged and QueryException is
                        // raised through Throw, with no partial rollback of items already
                        // rewritten.
                        item.Value = Convert.ToString(new clsDefaultValueProcessor(ActiveUserSession).ProcessDefaultValue(item.Value));
                    }
                }
            }
            catch (Exception ex)
            {
                aku.Error("Error while running 'ProcessDefaultValue' for constraintitems in GetAdvancedQueryResults.", ex);
                Throw<QueryException>("GetAdvancedQueryResults", null);
            }

            #endregion


            #region Override system reference if flag is set
            // Zero or a negative value leaves the Constr's own Systemreference unchanged.
            if(overrideSystemreference > 0)
            {
                constr.Systemreference = overrideSystemreference;
            }
            #endregion

            ///
            /// now create the QueryDefinition from hibernate constr for the query
            ///

            IList<Objects> temporaryResultSet;
            // The "E" comparison uses the current culture and ignores case, so "e" also takes this
            // branch.
            if (ot.Typeidentifier.Equals("E", StringComparison.CurrentCultureIgnoreCase))
            {
                IList<Objects> queryResult = null;
                totalItemCount = 0;


                // A system-link query takes priority over a lookup-plugin query. If a Constr
                // satisfies both checks, only ProviderFunctions is used, and that call receives no
                // sortConditions.
                if (Business.ProviderFunctions.IsSystemLinkQuery(constr) == true)
                {
                    queryResult = Business.ProviderFunctions.GetExternalQueryResult(constr, pageSize, pageNumber, out totalItemCount);
                }
                else
                {
                    if(Business.LookupPluginManagement.IsLookupPluginQuery(constr) == true)
                    {
                        queryResult = Business.LookupPluginManagement.GetExternalQueryResult(constr, sortConditions, pageSize, pageNumber, out totalItemCount);
                    }
                    else
                    {
                        // If neither provider recognises the query, PluginNotFoundException is
                        // raised with the object type id.
                        Throw<PluginNotFoundException>("GetAdvancedQueryResults", null, constr.Objecttype);
                    }
                }
                temporaryResultSet = queryResult;

            }
            else
            {
                DetachedCriteria criteria = null;
                // A Constr with no Complexconstrtext is turned into criteria by the plain
                // constraint reader. Otherwise the extended reader is used, with the object type
                // id passed separately.
                if(string.IsNullOrEmpty(constr.Complexconstrtext))
                {
                    criteria = Business.BackendConstraintReader.GetConstraintRules(constr);

                }
                else
                {
                    criteria = Business.BackendExtendedConstraintReader.GetExtendedConstraintRules(constr.Objecttype, constr);
                }
                // The query is limited to the single requested object type. The fixed
                // AccessRights(1) and the true flag are passed along with paging, sorting and the
                // override.
                AccessRights accessRightsRequest = new AccessRights(1);
                IList<Objects> dbResultSet = Business.RuleBasedSecurity.GetResultSetForCriteria(new int[] { constr.Objecttype }, criteria, accessRightsRequest, sortConditions, pageSize, pageNumber, true, out totalItemCount, overrideSystemreference);

                temporaryResultSet = dbResultSet;
            }
            return temporaryResultSet;
        }

        /// <summary>
        /// Runs the text search built by GetSimpleQueryCriteria across the given object types. The
        /// system reference override is always 0, so the Constr's own system reference is never
        /// replaced here.
        /// </summary>
        private IList<Objects> GetSimpleQueryResultSet(Constr constr, IList<Objecttypes> requestedObjectTypes, List<dvSort> sortConditions, int pageSize, int pageNumber,  out int totalItemCount)
        {
            List<Objects> dbResultSet = new List<Objects>();

            // A null Constr or an empty Constraintname returns an empty page with count 0, without
            // querying the database.
            if(constr == null || String.IsNullOrEmpty(constr.Constraintname))
            {
                totalItemCount = 0;
                return dbResultSet;
            }

            // Only surrounding whitespace is removed. Inner spaces stay and become part of the
            // LIKE pattern.
            string searchString = constr.Constraintname.Trim();

            DetachedCriteria searchStringCriteria = GetSimpleQueryCriteria(searchString);

            // AutoMapper turns the object type entities into the id array that
            // GetResultSetForCriteria expects.
            int[] objTypes = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, int[]>(requestedObjectTypes);
            AccessRights accessRightsRequest = new AccessRights(1);
            return (Business.RuleBasedSecurity.GetResultSetForCriteria(objTypes, searchStringCriteria, accessRightsRequest,sortConditions, pageSize, pageNumber, true, out totalItemCount, 0));
        }


        /// <summary>
        /// Builds a criteria on Objects with alias "obj" that matches when any one of several
        /// conditions holds. The conditions are: a case-insensitive LIKE on many text columns, a
        /// LIKE on values in the ExSA association, and, when the phrase parses, an equality on ExDA
        /// dates, ExNA numbers or Objectid itself.
        /// </summary>
        private DetachedCriteria GetSimpleQueryCriteria(string searchPhrase)
        {
            DetachedCriteria associatedObjectsCriteria = DetachedCriteria.For<Objects>("obj");
            Disjunction simpleQueryRules = Restrictions.Disjunction();
            // "*" is accepted as a wildcard and converted to SQL's "%". An empty phrase becomes
            // "%", which matches everything.
            string tmpSearchPhrase = String.IsNullOrEmpty(searchPhrase) ? "%" : searchPhrase.Replace("*", "%");
            tmpSearchPhrase = tmpSearchPhrase.Replace("%%", "%");


            // A phrase that starts or ends with a double quote is matched as typed, with no
            // trailing wildcard: "\"INV-1\"" becomes INV-1. Any other phrase gets a trailing "%",
            // so inv* becomes inv% then inv%%, and the next Replace collapses that to inv%, a
            // prefix search.
            if (tmpSearchPhrase.StartsWith("\"") || tmpSearchPhrase.EndsWith("\""))
                tmpSearchPhrase = tmpSearchPhrase.Trim('"');
            else
                tmpSearchPhrase += "%";
            // This collapses the "%%" produced when the phrase already ended in a wildcard.
            // Replace makes one non-overlapping pass, so three "%" in a row reduce to two, not
            // one.
            tmpSearchPhrase = tmpSearchPhrase.Replace("%%", "%");
            // One inner disjunction over the object's own text columns. A hit in any of them is
            // enough, and InsensitiveLike ignores case.
            ICriterion simpleSearchRules = Restrictions.Disjunction()
                    .Add(Restrictions.InsensitiveLike("obj.Name", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Description", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Barcode", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Documenttype", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Vouchertype", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Vouchernumber", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Externalvouchernumber", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Transactionkey", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Transactiontype", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Mailfrom", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Mailto", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Mailcc", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Mailsubject", tmpSearchPhrase))
                    .Add(Restrictions.InsensitiveLike("obj.Extmetadata", tmpSearchPhrase))
                ;
            simpleQueryRules.Add(simpleSearchRules);


            // A subquery returns the Objectid of each object whose ExSA values match the same
            // pattern. The outer criteria then tests Objectid against that set.
            DetachedCriteria extraStringDataQuery = DetachedCriteria
                .For(typeof(Objects))
                .CreateCriteria("ExSA")
                .Add(Restrictions.InsensitiveLike("Value", tmpSearchPhrase))
                .SetProjection(Projections.Property("Objectid"));
            ICriterion extraStringQryCrit = Subqueries.PropertyIn("Objectid", extraStringDataQuery);
            simpleQueryRules.Add(extraStringQryCrit);
            

            try
            {
                // Convert.ToDateTime parses the untrimmed phrase using the current culture. Text
                // that is not a date throws, the empty catch swallows it, and no date condition is
                // added.
                DateTime searchDate = Convert.ToDateTime(searchPhrase);
                DetachedCriteria extraDateDataQuery = DetachedCriteria
                    .For(typeof(Objects))
                    .CreateCriteria("ExDA")
                    .Add(Restrictions.Eq("Value", searchDate))
                    .SetProjection(Projections.Property("Objectid"));
                ICriterion extradateQryCrit = Subqueries.PropertyIn("Objectid", extraDateDataQuery);
                simpleQueryRules.Add(extradateQryCrit);
            }
            catch
            {
                
            }

            try
            {
                // If the phrase parses as an Int32 (for example "42"), two conditions are added: a
                // subquery on ExNA number values equal to 42, and a direct Objectid = 42 match. A
                // non-numeric or out-of-range phrase throws and is skipped, as with the date
                // above.
                int searchId = Convert.ToInt32(searchPhrase);
                DetachedCriteria extraNumberDataQuery = DetachedCriteria
                    .For(typeof(Objects))
                    .CreateCriteria("ExNA")
                    .Add(Restrictions.Eq("Value", searchId))
                    .SetProjection(Projections.Property("Objectid"));
                ICriterion extraNumberQryCrit = Subqueries.PropertyIn("Objectid", extraNumberDataQuery);
                simpleQueryRules.Add(extraNumberQryCrit);

                simpleQueryRules.Add(Restrictions.Eq("Objectid", searchId));
            }
            catch
            {
                
            }

            // All collected alternatives are attached as one OR group. The criteria stays
            // detached, and the caller binds it to a session.
            associatedObjectsCriteria.Add(simpleQueryRules);

            return associatedObjectsCriteria;
        }

        /// <summary>
        /// Lists the stored queries owned by the user or any of the user's groups. If
        /// IncludeQueryDetails is set, it also returns their Constr definitions through the out
        /// parameter. A specific FilterByUsersAndQueriesId above zero replaces the query type
        /// filter instead of being combined with it.
        /// </summary>
        internal IList<Usersandqueries> GetSavedQueriesList(GetSavedQueries request, out IList<Constr> queryDefinitionsList)
        {
            ICriteria queryListCriteria;

            // The filter is checked case-insensitively against the allowed codes Q, S, A, F, D and
            // P. Any other code raises InvalidDataFormatException before the database is touched.
            if(!string.IsNullOrEmpty(request.FilterByQueryType)){
                switch (request.FilterByQueryType.ToUpper())
                {
                    case "Q":
                        break;
                    case "S":
                        break;
                    case "A":
                        break;
                    case "F":
                        break;
                    case "D":
                        break;
                    case "P":
                        break;
                    default:
                        LocalizedServerMessage createTermsMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetSavedQueries", "GetSavedQueries_InvalidDataFormatException_InvalidQueryFilter", request.FilterByQueryType);
                        throw new InvalidDataFormatException(ActiveUserSession.Userloginname, createTermsMessage);
                }
            }

            queryListCriteria = Session.CreateCriteria<Usersandqueries>();
            queryListCriteria.Add(Restrictions.In("Userid", ActiveUserSession.AllUserAndGroupIds)); //Userid   -> contains the id of the user or the group the user has been added to. 
            if(request.FilterByUsersAndQueriesId > 0)
            {
                //Apply specific filter
                queryListCriteria.Add(Restrictions.Eq("Usersandqueriesid", request.FilterByUsersAndQueriesId));
            }
            else
            {
                // if a query type filter is set apply the filter 
                if (!string.IsNullOrEmpty(request.FilterByQueryType))
                    queryListCriteria.Add(Restrictions.Eq("Querytype", request.FilterByQueryType.ToUpper())); //Querytype
            }

            // The database is hit here. The result is already limited to the caller's own user and
            // group ids.
            IList<Usersandqueries> dbUaqList = queryListCriteria.List<Usersandqueries>();

            if(request.IncludeQueryDetails)
            {
                List<int> queryIdsToBeRetrieved = new List<int>();
                foreach (var uaq in dbUaqList)
                {
                    // Rows with no Queryid, or with a Queryid of zero or less, have no definition
                    // to load and are left out of the lookup.
                    if (uaq.Queryid.HasValue && uaq.Queryid.Value > 0)
                        queryIdsToBeRetrieved.Add(uaq.Queryid.Value);
                }
                IList<Constr> dbQueryList;
                // The definitions are loaded with one IN query. The list is not ordered to match
                // dbUaqList, so entries must be paired by Constrid. When no ids were collected,
                // the out value is null rather than an empty list.
                if (queryIdsToBeRetrieved.Count > 0)
                    dbQueryList = Session.CreateCriteria<Constr>()
                        .Add(Restrictions.In("Constrid", queryIdsToBeRetrieved))
                        .List<Constr>();
                else
                    dbQueryList = null;

                queryDefinitionsList = dbQueryList;
            }
            else
            {
                queryDefinitionsList = null;
            }

            return dbUaqList;
        }

        /// <summary>
        /// Creates or updates a stored simple query. The request is checked first: it must be
        /// present, its type must be valid and its search text must be non-empty. The owner object
        /// is then validated, and the result is saved. For an existing record, the stored type and
        /// the stored owner are also checked before any field is overwritten.
        /// </summary>
        internal Usersandqueries SaveSimpleQuery(SaveSimpleQuery request)
        {
            if(request.UsersandqueriesObject == null)
            {
                LocalizedServerMessage createTermsMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveSimpleQuery", "SaveSimpleQuery_InvalidDataFormatException_MissingQuery");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, createTermsMessage);
            }
            // A missing type defaults to "F". A type that is given must be A, S, D or F (in any
            // case) and is kept exactly as sent.
            if (string.IsNullOrEmpty(request.UsersandqueriesObject.Querytype))
            {
                request.UsersandqueriesObject.Querytype = "F";
            }
            else
            {
                switch (request.UsersandqueriesObject.Querytype.ToUpper())
                {
                    case "A":
                        break;
                    case "S":
                        break;
                    case "D":
                        break;
                    case "F":
                        break;
                    default:
                        LocalizedServerMessage createTermsMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveSimpleQuery", "SaveSimpleQuery_InvalidDataFormatException_InvalidQueryFilter", request.UsersandqueriesObject.Querytype);
                        throw new InvalidDataFormatException(ActiveUserSession.Userloginname, createTermsMessage);
                }
            }
            // An empty search text is rejected, because a simple query holds nothing else to run.
            if (string.IsNullOrEmpty(request.UsersandqueriesObject.Simplequerytext))
            {
                LocalizedServerMessage createTermsMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveSimpleQuery", "SaveSimpleQuery_InvalidDataFormatException_NoSearchText");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, createTermsMessage);
            }

            Objects userObjectToBeUsed;
            // The requested owner id is loaded as an Objects row. It must exist, have Deleteflag
            // at most 2, belong to the session's system reference, and have Objecttype 1 or 2.
            userObjectToBeUsed = Session.Get<Objects>(request.UsersandqueriesObject.Userid);
            if (!(userObjectToBeUsed != null && userObjectToBeUsed.Deleteflag <= 2 && userObjectToBeUsed.Systemreference == ActiveUserSession.Systemreference && (userObjectToBeUsed.Objecttype == 1 || userObjectToBeUsed.Objecttype == 2)))
            {
                LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveSimpleQuery", "SaveSimpleQuery_InvalidUserException");
                throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
            }

            List<int> currentUserGroupIds = ActiveUserSession.AllUserAndGroupIds;
            // Non-admins may only assign a query to themselves or to a group they belong to.
            // Admins skip this membership check.
            if (ActiveUserSession.IsAdmin == 0)
            {
                if (!currentUserGroupIds.Contains(request.UsersandqueriesObject.Userid))
                {
                    LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveSimpleQuery", "SaveSimpleQuery_InvalidUserException");
                    throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
                }
            }

            // An id that matches no row makes this a new query: the DTO is mapped to a new entity
            // and saved, so the Usersandqueriesid comes from the mapping.
            Usersandqueries dbUaq = Session.Get<Usersandqueries>(request.UsersandqueriesObject.Usersandqueriesid);
            if (dbUaq == null)
            {
                dbUaq = StaticObjects.AutoMapperInstance.Map<Contract.Dto.dtoUsersandqueries, cyravik.Data.Dal.Usersandqueries>(request.UsersandqueriesObject);
                Session.Save(dbUaq);
            }
            else
            {
                // The stored row must already be a simple query type. This stops a simple save
                // from overwriting an advanced record, which would leave its Queryid link in
                // place.
                switch (dbUaq.Querytype.ToUpper())
                {
                    case "A":
                        break;
                    case "S":
                        break;
                    case "D":
                        break;
                    case "F":
                        break;
                    default:
                        LocalizedServerMessage createTermsMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveSimpleQuery", "SaveSimpleQuery_InvalidDataFormatException_InvalidQueryType", request.UsersandqueriesObject.Querytype);
                        throw new InvalidDataFormatException(ActiveUserSession.Userloginname, createTermsMessage);
                }
                Objects userObjectToBeUsed2;
                // The stored owner is loaded so that a save which moves the query to another owner
                // can also be checked against the current owner. If the stored owner cannot be
                // loaded, the check fails with InvalidUserException.
                userObjectToBeUsed2 = Session.Get<Objects>(dbUaq.Userid);
                //check if new user was passed on the save request. if yes check the rights
                if (userObjectToBeUsed2 == null || userObjectToBeUsed.Objectid != userObjectToBeUsed2.Objectid)
                {
                    if (!(userObjectToBeUsed2 != null && userObjectToBeUsed2.Deleteflag <= 2 && userObjectToBeUsed2.Systemreference == ActiveUserSession.Systemreference && (userObjectToBeUsed2.Objecttype == 1 || userObjectToBeUsed2.Objecttype == 2)))
                    {
                        LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveSimpleQuery", "SaveSimpleQuery_InvalidUserException");
                        throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
                    }
                    if (ActiveUserSession.IsAdmin == 0)
                    {
                        if (!currentUserGroupIds.Contains(dbUaq.Userid))
                        {
                            LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveSimpleQuery", "SaveSimpleQuery_InvalidUserException");
                            throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
                        }
                    }
                }

                // Only these four fields are copied from the request. Any other stored fields keep
                // their values.
                dbUaq.Userid = request.UsersandqueriesObject.Userid;
                dbUaq.Querydescription = request.UsersandqueriesObject.Querydescription;
                dbUaq.Simplequerytext = request.UsersandqueriesObject.Simplequerytext;
                dbUaq.Querytype = request.UsersandqueriesObject.Querytype;
                Session.Update(dbUaq);
            }
            return dbUaq;
        }
        /// <summary>
        /// Creates or updates a stored advanced query together with its Constr definition, and
        /// returns the saved Constr through queryDef. A new query saves the Constr first, so its
        /// generated Constrid can be written into the Usersandqueries row. An update keeps the
        /// existing Constr row and replaces its items and header fields from the mapped request.
        /// </summary>
        internal Usersandqueries SaveAdvancedQuery(SaveAdvancedQuery request, out Constr queryDef)
        {
            if (request.UsersandqueriesObject == null)
            {
                LocalizedServerMessage createTermsMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveAdvancedQuery", "SaveAdvancedQuery_InvalidDataFormatException_MissingQuery");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, createTermsMessage);
            }
            // A missing type defaults to "Q". Only Q and P, in any case, are accepted here.
            if (string.IsNullOrEmpty(request.UsersandqueriesObject.Querytype))
            {
                request.UsersandqueriesObject.Querytype = "Q";
            }
            else
            {
                switch (request.UsersandqueriesObject.Querytype.ToUpper())
                {
                    case "Q":
                        break;
                    case "P":
                        break;
                    default:
                        LocalizedServerMessage createTermsMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveAdvancedQuery", "SaveAdvancedQuery_InvalidDataFormatException_InvalidQueryType", request.UsersandqueriesObject.Querytype);
                        throw new InvalidDataFormatException(ActiveUserSession.Userloginname, createTermsMessage);
                }
            }

            List<int> currentUserGroupIds = ActiveUserSession.AllUserAndGroupIds;
            Objects userObjectToBeUsed = Session.Get<Objects>(request.UsersandqueriesObject.Userid);
            if (!(userObjectToBeUsed != null && userObjectToBeUsed.Deleteflag <= 2 && userObjectToBeUsed.Systemreference == ActiveUserSession.Systemreference && (userObjectToBeUsed.Objecttype == 1 || userObjectToBeUsed.Objecttype == 2)))
            {
                LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveAdvancedQuery", "SaveAdvancedQuery_InvalidUserException");
                throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
            }

            if (ActiveUserSession.IsAdmin == 0)
            {
                if (!currentUserGroupIds.Contains(request.UsersandqueriesObject.Userid))
                {
                    LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveAdvancedQuery", "SaveAdvancedQuery_InvalidUserException");
                    throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
                }
            }

            // A definition with no constraint items is rejected before anything is mapped or
            // saved.
            if (request.QueryDefinition == null || request.QueryDefinition.Constritems == null || request.QueryDefinition.Constritems.Count == 0)
            {
                LocalizedServerMessage noDefinition = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveAdvancedQuery", "SaveAdvancedQuery_InvalidDataFormatException_NoQueryDefinitionSubmitted", request.UsersandqueriesObject.Querytype);
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, noDefinition);
            }
            // The system reference always comes from the session, whatever the request carried.
            Constr dbConstr = StaticObjects.AutoMapperInstance.Map<Contract.Dto.dtoConstr, Constr>(request.QueryDefinition);
            dbConstr.Systemreference = ActiveUserSession.Systemreference;
            // Name fallback order: the definition's own name, then the query description, then the
            // constraint type code. For example, an empty name with description "Open invoices"
            // gives the name "Open invoices".
            if (string.IsNullOrEmpty(dbConstr.Constraintname))
                dbConstr.Constraintname = request.UsersandqueriesObject.Querydescription;
            if (string.IsNullOrEmpty(dbConstr.Constraintname))
                dbConstr.Constraintname = dbConstr.Constrainttype;

            // Each item gets the back-reference to its parent, so the Constr link is set when the
            // items are persisted with it.
            foreach (var item in dbConstr.Constritems)
            {
                item.Constr = dbConstr;
            }

            Usersandqueries dbUaq = Session.Get<Usersandqueries>(request.UsersandqueriesObject.Usersandqueriesid);
            if (dbUaq == null)
            {
                // Constrid is reset to 0 so that Save treats the Constr as new even if the request
                // carried an id. The creation audit fields and a fresh Sectoken are set from the
                // session.
                dbConstr.Constrid = 0;
                dbConstr.Sectoken = Guid.NewGuid();
                dbConstr.Datecreated = DateTime.Now;
                dbConstr.Usercreated = ActiveUserSession.User;
                dbConstr.Createdusername = ActiveUserSession.Userloginname;

                Session.Save(dbConstr);
                queryDef = dbConstr;

                
                dbUaq = StaticObjects.AutoMapperInstance.Map<Contract.Dto.dtoUsersandqueries, cyravik.Data.Dal.Usersandqueries>(request.UsersandqueriesObject);
                // Session.Save is called on the Constr first so that its Constrid is available
                // when the new row's Queryid is set from it.
                dbUaq.Queryid = queryDef.Constrid;
                
                
                Session.Save(dbUaq);
            }
            else
            {

                // The stored row must already be an advanced type, so a P/Q save cannot take over
                // a simple query row.
                switch (dbUaq.Querytype.ToUpper())
                {
                    case "P":
                        break;
                    case "Q":
                        break;
                    default:
                        LocalizedServerMessage createTermsMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveAdvancedQuery", "SaveAdvancedQuery_InvalidDataFormatException_InvalidQueryType", request.UsersandqueriesObject.Querytype);
                        throw new InvalidDataFormatException(ActiveUserSession.Userloginname, createTermsMessage);
                }
                Objects userObjectToBeUsed2;
                userObjectToBeUsed2 = Session.Get<Objects>(dbUaq.Userid);
                // When the stored owner differs from the requested one, or cannot be loaded, the
                // stored owner must also pass the object and membership checks. This prevents
                // moving someone else's query to oneself.
                if (userObjectToBeUsed2 == null || userObjectToBeUsed.Objectid != userObjectToBeUsed2.Objectid)
                {
                    if (!(userObjectToBeUsed2 != null && userObjectToBeUsed2.Deleteflag <= 2 && userObjectToBeUsed2.Systemreference == ActiveUserSession.Systemreference && (userObjectToBeUsed2.Objecttype == 1 || userObjectToBeUsed2.Objecttype == 2)))
                    {
                        LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveAdvancedQuery", "SaveAdvancedQuery_InvalidUserException");
                        throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
                    }

                    if (ActiveUserSession.IsAdmin == 0)
                    {
                        if (!currentUserGroupIds.Contains(dbUaq.Userid))
                        {
                            LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SaveAdvancedQuery", "SaveAdvancedQuery_InvalidUserException");
                            throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
                        }
                    }
                }

                dbUaq.Querydescription = request.UsersandqueriesObject.Querydescription;
                dbUaq.Querytype = request.UsersandqueriesObject.Querytype;
                // Simplequerytext is cleared, because an advanced query is defined only by its
                // linked Constr.
                dbUaq.Simplequerytext = null;
                dbUaq.Userid = request.UsersandqueriesObject.Userid;
                Session.Update(dbUaq);

                // The existing definition is loaded through the row's Queryid and kept as the
                // persistent object. The mapped dbConstr is only used to carry the new values and
                // is never saved in this branch.
                Constr dbOriginalConstr = Session.Get<Constr>(dbUaq.Queryid);
                // The old items are removed before the new ones are attached, so the definition
                // ends up with exactly the submitted items. A new Sectoken and the edit audit
                // fields are set at the same time.
                dbOriginalConstr.Constritems.Clear();
                dbOriginalConstr.Sectoken = Guid.NewGuid();
                dbOriginalConstr.Dateedited = DateTime.Now;
                dbOriginalConstr.Useredited = ActiveUserSession.User;
                dbOriginalConstr.Editedusername = ActiveUserSession.Userloginname;
                Session.Update(dbOriginalConstr);
                // Each submitted item is re-parented to the persistent Constr before being added
                // to its collection.
                foreach (Constritems ci in dbConstr.Constritems)
                {
                    ci.Constr = dbOriginalConstr;
                    dbOriginalConstr.Constritems.Add(ci);
                }
                // The header fields are copied from the mapped request. Systemreference here is
                // the session value assigned earlier.
                dbOriginalConstr.Constraintname = dbConstr.Constraintname;
                dbOriginalConstr.Constrainttype = dbConstr.Constrainttype;
                dbOriginalConstr.Objecttype = dbConstr.Objecttype;
                dbOriginalConstr.Systemreference = dbConstr.Systemreference;

                Session.Update(dbOriginalConstr);

                queryDef = dbOriginalConstr;
            }


            return dbUaq;
        }

        /// <summary>
        /// Deletes stored queries by id, together with each one's linked Constr definition. Ids
        /// that match no row are skipped silently.
        /// </summary>
        internal void DeleteSavedQueries(List<int> usersAndQueriesIds)
        {
            // A null or empty id list is a no-op.
            if (usersAndQueriesIds == null || usersAndQueriesIds.Count == 0)
                return;


            List<int> validatedUserIds = new List<int>();
            List<int> userIdsRequestingDelete = ActiveUserSession.AllUserAndGroupIds;
            foreach (int uaqId in usersAndQueriesIds)
            {
                Usersandqueries dbUaq = Session.Get<Usersandqueries>(uaqId);
                if (dbUaq == null)
                    continue;
                // A caller may delete a row owned by one of their own user or group ids. Admins
                // may delete any row that passes the next check. Anyone else gets
                // InvalidUserException.
                if (!(userIdsRequestingDelete.Contains(dbUaq.Userid) == true || ActiveUserSession.IsAdmin > 0))
                {
                    LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteSavedQueries", "DeleteSavedQueries_InvalidUserException");
                    throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
                }

                // For an admin deleting another owner's query, the owner object must exist in the
                // same system reference. validatedUserIds remembers owners that already passed, so
                // each foreign owner is loaded once per call; for example, ten rows of one owner
                // trigger one load.
                if (!userIdsRequestingDelete.Contains(dbUaq.Userid) && !validatedUserIds.Contains(dbUaq.Userid))
                {
                    Objects usr = Session.Get<Objects>(dbUaq.Userid);
                    if(!(usr != null && usr.Systemreference == ActiveUserSession.Systemreference))
                    {
                        LocalizedServerMessage wrongUser = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteSavedQueries", "DeleteSavedQueries_InvalidUserException");
                        throw new InvalidUserException(ActiveUserSession.Userloginname, wrongUser);
                    }
                    validatedUserIds.Add(usr.Objectid);
                }
                
                // The nullable Queryid compares as false when it is null, so simple queries skip
                // the definition delete. A Queryid that points to a missing Constr is also
                // tolerated.
                if (dbUaq.Queryid > 0)
                {
                    Constr dbConstr = Session.Get<Constr>(dbUaq.Queryid);
                    if (dbConstr != null)
                        Session.Delete(dbConstr);
                }
                // The Usersandqueries row is deleted after its definition, within the same
                // session.
                Session.Delete(dbUaq);
            }


        }
    }
}
