/*
 * Builds the data for a user's dashboard from NHibernate criteria queries and from workflow and
 * import-administration calls. The active user's Recentactivities rows feed a subquery that picks
 * matching objects. Rule-based security then filters those objects by allowed object types and
 * access rights and sorts them newest-edited first. GetDashboardObjectsList splits that result
 * into edited and seen lists, for documents and for other objects, by looking up each object's
 * activity row, then runs separate queries for what other users edited. GetCounters and
 * GetDashboardTaskList read task and import figures through the workflow and batch import calls.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.DashboardFunctions;
using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Contract.Operations.Workflow;
using cyravik.Data.Dal;
using cyravik.Services.BatchImportAdmin;
using cyravik.Services.Common;
using NHibernate.Criterion;
using NHibernate.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace cyravik.Services.Dashboard
{
    /// <summary>
    /// Relies on Business, ActiveUserSession and Session from its base type; most queries here are
    /// scoped to ActiveUserSession.User.
    /// </summary>
    internal class BusinessDashboard : BusinessBase
    {
        internal BusinessDashboard(BusinessContext context) : base(context) { }
        /// <summary>
        /// Logging event codes that count as edits. An activity whose Loggingevent is not listed is
        /// treated as a view in the split below and is left out of the other-users queries. The
        /// getter builds a new list on every access.
        /// </summary>
        internal static List<int> AllEditEvents { get => new List<int>() { 33,5,4,14,13,6,12,11,8,19,7,18,9 }; }
        /// <summary>
        /// Passed as the size argument of the other-users queries and as the page size of the task
        /// list.
        /// </summary>
        internal const int RecentItemsMaxCount = 30;

        

        /// <summary>
        /// Returns objects of the object types with identifier D that the active user has an
        /// activity row for, newest edit first. Only object ids come from Recentactivities and are
        /// matched with an IN subquery, so an object with several activity rows appears once.
        /// </summary>
        internal IList<Objects> GetMyRecentDocumentsList()
        {
            var _accessRights = new AccessRights(1);
            // Maps the object types with type identifier D to their ids; these ids are the allowed
            // types handed to rule-based security.
            var docTypesArray1 = StaticObjects.AutoMapperInstance
                .Map<IList<Objecttypes>, int[]>(
                    Business.ObjectTypes.GetObjectTypesByTypeIdentifier(new[] { "D" })
                    );

            var subCriteria1 = DetachedCriteria.For<Recentactivities>("r")
                .Add(Restrictions.Eq("r.Recentuser", ActiveUserSession.User)) // fix in 8.3: we need to check for *the user* because user might have timed out and session is a new here
                .SetProjection(Projections.Property("r.Recentobject"));

            var criteria = DetachedCriteria.For<Objects>("obj")
                .Add(Subqueries.PropertyIn("Objectid", subCriteria1));
            int recordCount;
            // Sorting by edit date descending puts the most recently changed documents first.
            IList<dvSort> defaultSortConditions =
                new List<dvSort> {
                                    new dvSort {
                                        SortOrder = dvSortOrder.Desc,
                                        SortProperty = dvStandardField.Object_DateEdited
                                    }};
            // Passes 1 * 1000 where the other-users queries pass RecentItemsMaxCount; recordCount
            // receives a value but is not used.
            var result = Business.RuleBasedSecurity.GetResultSetForCriteria(
                    docTypesArray1,
                    criteria, _accessRights, defaultSortConditions, 1 * 1000, 0, false, out recordCount, 0);

            return result;
        }

        /// <summary>
        /// Always sets the two task counts, but sets the three import counts only for import
        /// administrators, so callers can't assume the import keys exist. Each count is taken from
        /// an out parameter, and the returned lists are discarded.
        /// </summary>
        internal Dictionary<string, int> GetCounters()
        {
            var result = new Dictionary<string, int>();
            var itemsCount = 0;
            IList<string> validationMessages;
            
            // No date filter here, so itemsCount is the user's task total stored as
            // MyTotalOpenTasks.
            Business.Workflow.GetTasks(
                            new cyravik.Contract.Operations.Workflow.GetTasks()
                            {
                                PageSize = 0,
                                UserId = this.ActiveUserSession.User,

                            }, out itemsCount, out validationMessages);
            result["MyTotalOpenTasks"] = itemsCount;

            // DateTime.Now is read separately for From and To, so the window is the day before the
            // moment of this call.
            Business.Workflow.GetTasks(
                new cyravik.Contract.Operations.Workflow.GetTasks()
                {
                    PageSize = 0,
                    UserId = this.ActiveUserSession.User,
                    TaskDateCreatedFrom = DateTime.Now.AddDays(-1),
                    TaskDateCreatedTo = DateTime.Now,
                }, out itemsCount, out validationMessages);
            result["MyOpenTasksLast24h"] = itemsCount;

            int resultItemCount = 0;

            // IsImportAdmin is compared with 1, so any other value skips the import counters and
            // leaves their keys out of the dictionary.
            if (this.ActiveUserSession.IsImportAdmin == 1)
            {
                // The batch import command shares this business session and user session, and each
                // of its queries is scoped by the user's Systemreference.
                var command = new BusinessBatchImportAdministration(Business.CurrentSession, ActiveUserSession);
                command.GetImportList(new ImportAdmin_GetImportList()
                {
                    FromFilter = DateTime.Now.AddDays(-7),
                    ToFilter = DateTime.Now,
                    PageSize = 0,
                    ImportStatusMask = 2047,                              
                }, this.ActiveUserSession.Systemreference, out resultItemCount);
                result["TotalImportsLast7d"] = resultItemCount;

                // Same 7-day window with a different status mask; the count is stored and also
                // reused as the page size of the next call.
                command.GetImportList(new ImportAdmin_GetImportList()
                {
                    FromFilter = DateTime.Now.AddDays(-7),
                    ToFilter = DateTime.Now,
                    PageSize = 0,
                    ImportStatusMask = 8996
                }, this.ActiveUserSession.Systemreference, out resultItemCount);
                result["ErrorImportsLast7d"] = resultItemCount;

                // PageSize comes from the previous call's count, so this call must stay after it.
                // ExcludedImportStatusMask narrows the same error set, and resultItemCount is then
                // overwritten with the narrower count.
                command.GetImportList(new ImportAdmin_GetImportList()
                {
                    FromFilter = DateTime.Now.AddDays(-7),
                    ToFilter = DateTime.Now,
                    PageSize = resultItemCount,
                    ImportStatusMask = 8996,
                    ExcludedImportStatusMask = 1024,
                }, this.ActiveUserSession.Systemreference, out resultItemCount);
                result["UnresolvedErrorImportsLast7d"] = resultItemCount;

            }
            return result;
        }
        /// <summary>
        /// Sets only the response lists whose flags are set in request.DashboardContentType; lists
        /// for unset flags are not assigned.
        /// </summary>
        internal void GetDashboardObjectsList(GetDashboardContent request, GetDashboardContentResponse response)
        {
            
            var _accessRights = new AccessRights(1);

            // retrieving data
            var docTypesArray1 = StaticObjects.AutoMapperInstance
                .Map<IList<Objecttypes>, int[]>(
                Business.ObjectTypes.GetObjectTypes()
                );
            var subCriteria1 = DetachedCriteria.For<Recentactivities>("r")
                .Add(Restrictions.Eq("r.Recentuser", ActiveUserSession.User)) // fix in 8.3: we need to check for *the user* because user might have timed out and session is a new here
                .SetProjection(Projections.Property("r.Recentobject"));

            var criteria = DetachedCriteria.For<Objects>("obj")
                .Add(Subqueries.PropertyIn("Objectid", subCriteria1));
            int recordCount;
            IList<dvSort> defaultSortConditions = new List<dvSort>  { new dvSort  {  SortOrder = dvSortOrder.Desc, SortProperty = dvStandardField.Object_DateEdited }};
            var resultBase = Business.RuleBasedSecurity.GetResultSetForCriteria(
                    docTypesArray1,
                    criteria, _accessRights, defaultSortConditions, 1 * 1000, 0, false, out recordCount, 0);


            // My recently "changes" split
            if (request.DashboardContentType.HasFlag(dvDashboardType.MyRecentlyEditedObjects))
                response.MyRecentlyEditedObjectsList = new List<dtoObjectsBase>();
            if (request.DashboardContentType.HasFlag(dvDashboardType.MyRecentlyEditedDocuments))
                response.MyRecentlyEditedDocumentsList = new List<dtoObjectsBase>();
            if (request.DashboardContentType.HasFlag(dvDashboardType.MyRecentlySeenObjects))
                response.MyRecentlySeenObjectsList = new List<dtoObjectsBase>();
            if (request.DashboardContentType.HasFlag(dvDashboardType.MyRecentlySeenDocuments))
                response.MyRecentlySeenDocumentsList = new List<dtoObjectsBase>();

            // Loads all of the user's activity rows into a dictionary keyed by object id. When an
            // object has several rows, a later row in list order overwrites an earlier one, so
            // that row alone decides the object's category.
            var subSetActivites = Session.CreateCriteria<Recentactivities>()
                .Add(Restrictions.Eq("Recentuser", this.ActiveUserSession.User));
            var userActivations = subSetActivites.List<Recentactivities>();
            var diUserActiviation = new Dictionary<int, Recentactivities>();
            foreach (var activity in userActivations)
                diUserActiviation[activity.Recentobject] = activity;

            #region fill response
            // resultBase is already sorted newest-edited first, so each list keeps that order.
            // Lists that were not requested are null, and the ?. calls skip them.
            foreach (var obj in resultBase)
            {
                if (diUserActiviation.ContainsKey(obj.Objectid))
                {
                    var ra = diUserActiviation[obj.Objectid];
                    // Typeidentifier is upper-cased, so 'd' and 'D' both count as documents, and
                    // every other identifier goes to the object lists. Example: a row with
                    // Typeidentifier 'd' and Loggingevent 5 goes to MyRecentlyEditedDocumentsList,
                    // while the same row with event 1 goes to MyRecentlySeenDocumentsList.
                    switch (ra.Typeidentifier.ToUpper())
                    {
                        case "D":
                            if (AllEditEvents.Contains(ra.Loggingevent))
                                response.MyRecentlyEditedDocumentsList?.Add(StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(obj));
                            else
                                response.MyRecentlySeenDocumentsList?.Add(StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(obj));
                            break;
                        default:
                            if (AllEditEvents.Contains(ra.Loggingevent))
                                response.MyRecentlyEditedObjectsList?.Add(StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(obj));
                            else
                                response.MyRecentlySeenObjectsList?.Add(StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(obj));
                            break;
                    }

                }

            }
            #endregion

            // Others resently "changes" split
            if (request.DashboardContentType.HasFlag(dvDashboardType.RecentlyEditedDocuments))
            {
                // Selects objects that another user edited, limited to type D (ignoring case) and
                // to edit events. Only rows by the active user are excluded, so an object the user
                // also edited still appears if someone else edited it too.
                subCriteria1 = DetachedCriteria.For<Recentactivities>("r")
                    .Add(Restrictions.Not(Restrictions.Eq("r.Recentuser", this.ActiveUserSession.User)))
                    .Add(Restrictions.Eq("r.Typeidentifier", "D").IgnoreCase())
                    .Add(Restrictions.In("r.Loggingevent", AllEditEvents))
                    .SetProjection(Projections.Property("r.Recentobject"));

                criteria = DetachedCriteria.For<Objects>("obj")
                    .Add(Subqueries.PropertyIn("Objectid", subCriteria1));

                // Mapped to List<int> and then ToArray, giving the same int[] shape the first
                // query got directly.
                var docTypesArray = StaticObjects.AutoMapperInstance
                   .Map<IList<Objecttypes>, List<int>>(
                        Business.ObjectTypes.GetObjectTypesByTypeIdentifier(
                            new[] { "D" }
                        )
                    ).ToArray();

                // Reuses the access rights and the newest-edited sort from above, with
                // RecentItemsMaxCount as the size argument.
                resultBase = Business.RuleBasedSecurity.GetResultSetForCriteria(
                   docTypesArray,
                    criteria, _accessRights, defaultSortConditions, RecentItemsMaxCount, 0, false, out recordCount, 0);

                response.RecentlyEditedDocumentsList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, List<dtoObjectsBase>>(resultBase);
            }

            if (request.DashboardContentType.HasFlag(dvDashboardType.RecentlyEditedObjects))
            {
                // Same as the document query, but with the type test negated.
                subCriteria1 = DetachedCriteria.For<Recentactivities>("r")
                    .Add(Restrictions.Not(Restrictions.Eq("r.Recentuser", this.ActiveUserSession.User)))
                    .Add(Restrictions.Not(Restrictions.Eq("r.Typeidentifier", "D").IgnoreCase()))
                    .Add(Restrictions.In("r.Loggingevent", AllEditEvents))
                    .SetProjection(Projections.Property("r.Recentobject"));

                criteria = DetachedCriteria.For<Objects>("obj")
                    .Add(Subqueries.PropertyIn("Objectid", subCriteria1));

                // Only object types with these identifiers are passed as allowed types for the
                // non-document list.
                var docTypesArray = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(
                        Business.ObjectTypes.GetObjectTypesByTypeIdentifier(
                            new[] { "U", "G", "L", "C", "W", "E" }
                        )
                    ).ToArray();
                resultBase = Business.RuleBasedSecurity.GetResultSetForCriteria(
                   docTypesArray,
                    criteria, _accessRights, defaultSortConditions, RecentItemsMaxCount, 0, false, out recordCount, 0);

                response.RecentlyEditedObjectsList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, List<dtoObjectsBase>>(resultBase);
            }
        }

        /// <summary>
        /// Returns up to RecentItemsMaxCount of the user's tasks, newest created first; the count
        /// and validation messages from the call are discarded.
        /// </summary>
        internal IList<Data.Dal.Task> GetDashboardTaskList()
        {
            var itemCount = 0;
            IList<string> validationResult = null;
            // A DateFrom of 1 January 1900 and a DateTo of tomorrow's midnight leave the dates
            // effectively open while still including all of today.
            return Business.Workflow.GetTasks(
                new cyravik.Contract.Operations.Workflow.GetTasks()
                {
                    DateFrom = new DateTime(1900, 1, 1),
                    DateTo = DateTime.Today.AddDays(1),
                    PageNumber = 0,
                    PageSize = RecentItemsMaxCount,
                    UserId = ActiveUserSession.User,
                    ResultSortConditions = (
                new List<dvTaskSort>() {
                                            new dvTaskSort() {
                                                SortOrder = dvSortOrder.Desc,
                                                SortProperty = dvTaskField.Datecreated }})


                }, out itemCount, out validationResult);


        }
    }
}
