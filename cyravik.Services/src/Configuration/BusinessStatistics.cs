/*
 * Gathers counts and sizes for a system statistics view, mostly through NHibernate count queries
 * over sessions, objects, versions, workflows and tasks. Most methods take a system reference and
 * add a "Systemreference" filter only when it is greater than zero, so zero or less means all
 * systems. The version totals use raw SQL joined to objects when filtering, and the full-text
 * figures group versions by indexing state into a small struct. One count comes from the in-memory
 * workflow background queue instead of the database.
 */
using AutoMapper;
using cyravik.Data.Dal;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using cyravik.Services.Documents;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.Configuration
{
    internal class BusinessStatistics : BusinessBase
    {

        #region struct

        /// <summary>
        /// Holds the two full-text queue counts read by GetFullTextStatusData; a count stays 0 when
        /// no versions are in that state.
        /// </summary>
        internal struct FullTextStatusData
        {
            internal int NeedsFulltextIndexingQueueCount { get; set; }
            internal int FulltextPropertyWriterQueueCount { get; set; }
        }

        #endregion


        #region implementation

        internal BusinessStatistics(BusinessContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Counts user sessions whose state is Connected, optionally for one system.
        /// </summary>
        internal int GetActiveUserSessionsCount(int systemReference)
        {
            var criteria = Session.CreateCriteria<Usersessions>()
                .Add(Restrictions.Eq("Sessionstate", (int)cyravik.Contract.Common.dvSessionState.Connected))
                .SetProjection(Projections.Count(Projections.Id()));

            if (systemReference > 0)
            {
                criteria.Add(Restrictions.Eq("Systemreference", systemReference));
            }

            return criteria.UniqueResult<int>();
        }

        /// <summary>
        /// Same as the connected-session count, but it only counts sessions marked as licensed
        /// workflow users.
        /// </summary>
        internal int GetActiveWorkflowUserSessionsCount(int systemReference)
        {
            var criteria = Session.CreateCriteria<Usersessions>()
                .Add(Restrictions.Eq("Sessionstate", (int)cyravik.Contract.Common.dvSessionState.Connected))
                .Add(Restrictions.Eq("Workflowuserstatus", (int)cyravik.Contract.Common.WorkflowUserStatus.LicensedWorkflowUser))
                .SetProjection(Projections.Count(Projections.Id()));

            if (systemReference > 0)
            {
                criteria.Add(Restrictions.Eq("Systemreference", systemReference));
            }

            return criteria.UniqueResult<int>();
        }

        /// <summary>
        /// Counts objects whose Updateabspath column equals the status passed in, so the caller
        /// decides which state counts as queued.
        /// </summary>
        internal int GetObjectMaintenanceQueueCount(int systemReference, int updateabspathstatus)
        {
            var criteria = Session.CreateCriteria<Objects>()
                .Add(Restrictions.Eq("Updateabspath", updateabspathstatus))
                .SetProjection(Projections.Count(Projections.Id()));

            if (systemReference > 0)
            {
                criteria.Add(Restrictions.Eq("Systemreference", systemReference));
            }

            return criteria.UniqueResult<int>();
        }

        /// <summary>
        /// Counts objects whose type is one of the types returned for the type identifier "D".
        /// </summary>
        internal int GetTotalDocsCount(int systemReference)
        {
            var data = Business.ObjectTypes.GetObjectTypesByTypeIdentifier(new string[] { "D" });

            // Returns 0 when no such types exist, so the IN restriction below is never built from
            // an empty list.
            if (data == null || data.Count == 0)
                return 0;

            // The type entities are mapped to a list of ints that serve as the Objecttype values
            // in the IN restriction.
            var resultList = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(data);

            var criteria = Session.CreateCriteria<Objects>()
                .Add(Restrictions.In("Objecttype", resultList))
                .SetProjection(Projections.Count(Projections.Id()));

            if (systemReference > 0)
            {
                criteria.Add(Restrictions.Eq("Systemreference", systemReference));
            }

            return criteria.UniqueResult<int>();
        }

        /// <summary>
        /// Returns the summed file size plus preview size of versions as a decimal string; with no
        /// rows SUM yields null and the result is "0".
        /// </summary>
        internal string GetTotalDocsSpace(int systemReference)
        {
            // Both sizes are cast to bigint before adding, so large totals are summed in 64-bit
            // arithmetic; e.g. versions of 100+20 and 50+0 bytes give "170".
            var sqlString = @"SELECT Sum(cast(v.filesize as bigint)+cast(v.previewfilesize as bigint)) FROM dwadmin.versions v";
            NHibernate.IQuery query = null;

            // This method tests for a non-zero reference, so a negative value also adds the join
            // and filter, unlike the other methods that test for greater than zero.
            if (systemReference != 0)
            {
                // The WHERE on o.systemreference drops versions with no matching object, so the
                // left join acts as an inner join here.
                sqlString += " left join dwadmin.objects o on( v.object = o.objectid ) where o.systemreference =:system";
            }

            query = Session.CreateSQLQuery(sqlString);

            if (systemReference != 0)
            {
                query.SetParameter("system", systemReference);
            }

            var result = query.UniqueResult();

            return (result != null ? decimal.Parse(result.ToString()) : decimal.Zero).ToString();
        }

        internal int GetTotalObjectsCount(int systemReference)
        {
            var criteria = Session.CreateCriteria<Objects>()
                .SetProjection(Projections.Count(Projections.Id()));

            if (systemReference > 0)
            {
                criteria.Add(Restrictions.Eq("Systemreference", systemReference));
            }

            return criteria.UniqueResult<int>();
        }

        /// <summary>
        /// Counts version rows through raw SQL, joined to objects only when a system is given.
        /// </summary>
        internal int GetTotalVersionsCount(int systemReference)
        {
            string sqlString = @"select count(*) from dwadmin.versions v";

            if (systemReference > 0)
            {
                sqlString += " left join dwadmin.objects o on (o.objectid=v.object) where o.systemreference = :s";
            }

            var query = Session.CreateSQLQuery(sqlString);
            if (systemReference > 0)
            {
                query.SetParameter("s", systemReference);
            }


            // Convert.ToInt32 is used because a raw SQL count may come back as a numeric type
            // other than int.
            return Convert.ToInt32(query.UniqueResult());
        }

        /// <summary>
        /// Counts every row in the index worker queue, with no system filter.
        /// </summary>
        internal int GetIndexMaintenanceQueueCount()
        {
            var criteria = Session.CreateCriteria<Indexworkerqueue>()
                .SetProjection(Projections.Count(Projections.Id()));

            return criteria.UniqueResult<int>();
        }

        /// <summary>
        /// Runs one grouped query over versions in the IMMEDIATE or PROPERTYWRITER indexing states
        /// and returns a count for each state.
        /// </summary>
        internal FullTextStatusData GetFullTextStatusData()
        {

            var criteria = Session.CreateCriteria<Versions>();
            criteria.Add(Restrictions.In("Needsindexing", new int[] { (int)NEEDSINDEXING.IMMEDIATE, (int)NEEDSINDEXING.PROPERTYWRITER }));
            criteria.SetProjection(
                Projections.ProjectionList()
                .Add(Projections.GroupProperty("Needsindexing"))
                .Add(Projections.Count(Projections.Id())));

            // Each row comes back as an object array of group value and count, e.g. {IMMEDIATE,
            // 5}.
            var result = criteria.List();

            var returnData = new FullTextStatusData();

            if (result != null)
            {
                foreach (var row in result as IList<object>)
                {
                    var statusFlag = (int)(row as object[])[0];
                    var count = (int)(row as object[])[1];

                    // Rows are matched by state, so their order does not matter; for a single row
                    // {IMMEDIATE, 5} the result is 5 and 0.
                    switch (statusFlag)
                    {
                        case (int)NEEDSINDEXING.IMMEDIATE:
                            returnData.NeedsFulltextIndexingQueueCount = count;
                            break;
                        case (int)NEEDSINDEXING.PROPERTYWRITER:
                            returnData.FulltextPropertyWriterQueueCount = count;
                            break;
                    }
                }
            }

            return returnData;
        }

        /// <summary>
        /// Counts workflows flagged as running, optionally for one system.
        /// </summary>
        internal int GetTotalRunningWorkflows(int registeredSystem)
        {
            var criteria = Session.CreateCriteria<Workflow>()
                .Add(Restrictions.Eq("IsRunning", (int)cyravik.Contract.Common.OptionalBoolean.True))
                .SetProjection(Projections.Count(Projections.Id()));

            if (registeredSystem > 0)
            {
                criteria.Add(Restrictions.Eq("Systemreference", registeredSystem));
            }

            return criteria.UniqueResult<int>();
        }

        /// <summary>
        /// Counts running workflows whose current task, found by joining each task to its workflow
        /// and matching Taskid to Currenttask, is in the Wait state.
        /// </summary>
        internal int GetTotalWorkflowsWaitingForUserCompletion(int registeredSystem)
        {
            var criteria = Session.CreateCriteria<Task>("t")
                .CreateAlias("t.Workflow", "w")
                .Add(Restrictions.EqProperty("t.Taskid", "w.Currenttask"))
                .Add(Restrictions.Eq("w.IsRunning", (int)cyravik.Contract.Common.OptionalBoolean.True))
                .Add(Restrictions.Eq("t.Tasksystemstate", (int)cyravik.Contract.WorkflowModel.dvTaskState.Wait))
                .SetProjection(Projections.Count(Projections.Id()));

            if (registeredSystem > 0)
            {
                criteria.Add(Restrictions.Eq("w.Systemreference", registeredSystem));
            }

            return criteria.UniqueResult<int>();
        }

        internal int GetTotalWorkflowsInProcessingQueue(int registeredSystem)
        {

            // Reads the count from the workflow background task's queue in memory;
            // registeredSystem is not used, so the figure always covers all systems.
            var _count = WorkflowBackgroundTask.WorkflowQueueCount;
            return _count;

        }

        /// <summary>
        /// Mirrors the waiting count but counts running workflows whose current task is in any
        /// state other than Wait.
        /// </summary>
        internal int GetTotalWorkflowsInProcessingState(int registeredSystem)
        {
            var criteria = Session.CreateCriteria<Task>("t")
                .CreateAlias("t.Workflow", "w")
                .Add(Restrictions.EqProperty("t.Taskid", "w.Currenttask"))
                .Add(Restrictions.Eq("w.IsRunning", (int)cyravik.Contract.Common.OptionalBoolean.True))
                .Add(Restrictions.Not(Restrictions.Eq("t.Tasksystemstate", (int)cyravik.Contract.WorkflowModel.dvTaskState.Wait)))
                .SetProjection(Projections.Count(Projections.Id()));

            if (registeredSystem > 0)
            {
                criteria.Add(Restrictions.Eq("w.Systemreference", registeredSystem));
            }

            return criteria.UniqueResult<int>();
        }

        #endregion

    }

}
