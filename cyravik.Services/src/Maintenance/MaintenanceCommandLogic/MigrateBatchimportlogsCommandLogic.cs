/*
 * Moves batch import log rows from the main database into the external log store and deletes them
 * from the main table, one import set at a time. Run loops over pages of up to 1000 import sets
 * flagged Needslogmigration=1. For each set it reads every log row, then writes and deletes them
 * in chunks of 250, then clears the set's flag. The loop ends when no flagged set remains, and the
 * processed count is then checked against the total counted on the first pass.
 */
using log4net;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Contract.Dto;
using cyravik.Services.Helper;

namespace cyravik.Services.Maintenance.MaintenanceCommandLogic
{
    internal class MigrateBatchimportlogsCommandLogic
    {
        private ILog _log = LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// One unit of work object reused for every read, write and flag update in Run.
        /// </summary>
        private UnitOfWork _uow = new UnitOfWork();

        internal void Run()
        {
            // get total count of batchimport logs
            bool isFirstRun = true;
            // Counted once, on the first pass, over the whole log table rather than only flagged
            // sets. Rows in unflagged sets therefore make the final comparison differ.
            int totalBatchImportLogEntries = 0;
            int totalProcessedEntries = 0;

            while (true)
            {
                var allMigratedOrNonHandled = false;

                IList<Batchimports> batchImports = null;

                // Each handled set has its flag cleared, so reading from the start again, with no
                // offset, returns the next unhandled sets.
                UnitOfWorkHelpers.Run(_uow, (ISession _session) =>
                {
                    var batchImportsQuery = _session.CreateCriteria<Batchimports>("b")
                        .Add(Restrictions.Eq("b.Needslogmigration", 1))
                        .AddOrder(new Order("b.Batchimportid", true))
                        .SetMaxResults(1000);

                    batchImports = batchImportsQuery.List<Batchimports>();

                    if (isFirstRun)
                    {
                        isFirstRun = false;
                        var batchImportLogCountQuery = _session.CreateCriteria<Batchimportlog>("bLog")
                            .SetProjection(Projections.Count("bLog.Batchimportlogid"));
                        totalBatchImportLogEntries = batchImportLogCountQuery.UniqueResult<int>();
                    }

                }, System.Data.IsolationLevel.ReadUncommitted);

                if (batchImports.Count > 0)
                {
                    _log.InfoFormat("Migrating logs of {0} import sets. Total log entries: {1} / Processed log entries: {2}", batchImports.Count, totalBatchImportLogEntries, totalProcessedEntries);

                    foreach (var batchImport in batchImports)
                    {
                        List<Batchimportlog> logs = new List<Batchimportlog>();

                        // Pages through the set's log rows by ascending id, 10000 at a time, until
                        // a page comes back empty. Example: 23000 rows are read at offsets 0,
                        // 10000 and 20000, and a final empty read at 23000 ends the loop.
                        UnitOfWorkHelpers.Run(_uow, (ISession _session) =>
                        {

                            // Get all sessions for the import set
                            var sessionsQuery = _session.CreateCriteria<Batchimportsessions>().Add(Restrictions.Eq("Batchimport", batchImport));
                            var sessions = sessionsQuery.List<Batchimportsessions>();

                            var offset = 0;
                            var resultCount = 0;

                            do
                            {
                                // Get all log entries for all the sessions of the import set
                                var logsQuery = _session.CreateCriteria<Batchimportlog>()
                                    .Add(Restrictions.In(nameof(Batchimportlog.Batchimportsession), sessions.ToArray()))
                                    .AddOrder(Order.Asc(nameof(Batchimportlog.Batchimportlogid)))
                                    .SetFirstResult(offset)
                                    .SetMaxResults(10000);

                                var dbResult = logsQuery.List<Batchimportlog>();
                                resultCount = dbResult.Count;
                                offset = offset + resultCount;
                                logs.AddRange(dbResult);


                            } while (resultCount > 0);

                        }, System.Data.IsolationLevel.ReadUncommitted);


                        // A set with no log rows skips straight to clearing its flag.
                        if (logs != null && logs.Count > 0)
                        {
                            // Each chunk of 250 is written and deleted in its own unit of work, so
                            // chunks already finished stay moved if a later chunk fails.
                            foreach (var chunk in clsHelper.Chunk(logs, 250))
                            {
                                UnitOfWorkHelpers.Run(_uow, (ISession _session) =>
                                {
                                    var mappedLogsDto = StaticObjects.AutoMapperInstance.Map<IList<Batchimportlog>, List<dtoBatchimportlog>>(chunk.ToList());

                                    // Reset ID so that mssql will insert it (since it's explicitly set)
                                    foreach (var appLog in mappedLogsDto)
                                    {
                                        appLog.Batchimportlogid = 0;
                                    }

                                    ExtlogdbHelper.WriteBulkBatchimportlogRecords(batchImport, mappedLogsDto);

                                    // Ids come from the loaded entities, not from the DTOs whose
                                    // ids were just set to 0.
                                    var listOfIds = chunk.Select(x => x.Batchimportlogid).ToList();

                                    // use query direct because we get a setVersionedEntityPropertyValue error when using session.delete
                                    var sqlDeleteQuery = _session.CreateQuery("DELETE FROM Batchimportlog WHERE Batchimportlogid IN (:listOfIds)")
                                                    .SetParameterList("listOfIds", listOfIds);

                                    sqlDeleteQuery.SetTimeout(240);
                                    var result = sqlDeleteQuery.ExecuteUpdate();

                                    totalProcessedEntries += chunk.Count();

                                }, System.Data.IsolationLevel.ReadUncommitted);
                            }
                        }

                        // Clears the flag even when the set had no logs, so the set drops out of
                        // the next page query.
                        UnitOfWorkHelpers.Run(_uow, (ISession _session) =>
                        {
                            var sqlDeleteQuery = _session.CreateQuery("UPDATE Batchimports SET Needslogmigration=0 WHERE Batchimportid=:bId")
                                            .SetInt32("bId", batchImport.Batchimportid);

                            sqlDeleteQuery.SetTimeout(240);
                            sqlDeleteQuery.ExecuteUpdate();

                        }, System.Data.IsolationLevel.ReadUncommitted);

                        // Releases the set's loaded rows before moving to the next set.
                        logs = null;
                    }


                }
                else
                {
                    allMigratedOrNonHandled = true;
                }

                if (allMigratedOrNonHandled)
                {
                    _log.Info("Migrate batchimportlogs maintenance task: no more records found to migrate");

                    // A mismatch is only logged as a warning; the task still ends normally.
                    if (totalProcessedEntries != totalBatchImportLogEntries)
                    {
                        _log.WarnFormat("Error counting log entries. Total batch import log entries: {0} / Processed entries: {1}", totalBatchImportLogEntries, totalProcessedEntries);
                    }

                    break;
                }
            }
        }
    }
}
