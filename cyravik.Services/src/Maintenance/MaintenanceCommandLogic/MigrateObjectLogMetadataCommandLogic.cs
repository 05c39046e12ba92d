/*
 * Moves object log metadata out of dwadmin.logging into the external log store in batches of up to
 * 1000 rows whose metadataavailable is 2. Each pass reads a batch and groups rows that have a
 * system reference by system, year and month. Each group is written through ExtlogdbHelper. A
 * separate unit of work then empties the metadata of those rows and sets metadataavailable to 1,
 * and deletes rows without a system reference. A stopwatch times the read, write and update phases
 * for one log line per pass, and the loop stops after a pass that finds no rows.
 */
using log4net;
using NHibernate;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Contract.Dto;
using cyravik.Services.Helper;

namespace cyravik.Services.Maintenance.MaintenanceCommandLogic
{
    internal class MigrateObjectLogMetadataCommandLogic
    {
        private ILog _log = LogManager.GetLogger("cyravik.Server");
        private UnitOfWork _uow = new UnitOfWork();

        internal void Run()
        {
            // One stopwatch serves the whole loop; it is restarted between phases and reset at the
            // end of each pass.
            var sw = new System.Diagnostics.Stopwatch();

            while (true)
            {
                var allMigratedOrNonHandled = false;
                IList<LoggingMetadataDbRecord> loggingEntries = null;
                var clearMetadataIdList = new List<int>();
                var deleteEntriesIdList = new List<int>();

                UnitOfWorkHelpers.Run(_uow, (ISession _session) =>
                {
                    sw.Start();

                    string sqlQuery = null;

                    // SQL Server and PostgreSQL get different texts only in alias quoting.
                    // PostgreSQL folds unquoted aliases to lower case, so there they are quoted to
                    // match the property names that AliasToBean fills.
                    if (_session.Connection is System.Data.SqlClient.SqlConnection)
                    {
                        sqlQuery = "SELECT l.loggingid as Loggingid, l.object as Objectid, o.Systemreference as Systemreference, l.eventraisedtimestamp as Eventraisedtimestamp, l.metadata as Metadata\r\n                            FROM dwadmin.logging l\r\n                            LEFT OUTER JOIN dwadmin.objects o on l.object = o.objectid\r\n                            WHERE l.metadataavailable=2\r\n                            ORDER BY l.loggingid";
                    }
                    else // Npgsql
                    {
                        sqlQuery = "SELECT l.loggingid as \"Loggingid\", l.object as \"Objectid\", o.systemreference as \"Systemreference\", l.eventraisedtimestamp as \"Eventraisedtimestamp\", l.metadata as \"Metadata\"\r\n                            FROM dwadmin.logging l\r\n                            LEFT OUTER JOIN dwadmin.objects o on l.object = o.objectid\r\n                            WHERE l.metadataavailable=2\r\n                            ORDER BY l.loggingid";
                    }

                    var loggingEntriesQuery = _session.CreateSQLQuery(sqlQuery);
                    // No offset is needed. Every row read here is either set to metadataavailable
                    // 1 or deleted later in the same pass, so the next read returns the following
                    // rows.
                    loggingEntriesQuery.SetMaxResults(1000);
                    loggingEntriesQuery.SetTimeout(960);
                    loggingEntriesQuery.SetResultTransformer(Transformers.AliasToBean<LoggingMetadataDbRecord>());

                    loggingEntries = loggingEntriesQuery.List<LoggingMetadataDbRecord>();

                }, System.Data.IsolationLevel.ReadUncommitted);

                var dbReadMilliseconds = sw.ElapsedMilliseconds;
                sw.Restart();

                if (loggingEntries.Count > 0)
                {
                    Dictionary<LoggingMetadataDictKey, List<dtoLoggingMetadata>> loggingMetadataDict = new Dictionary<LoggingMetadataDictKey, List<dtoLoggingMetadata>>();

                    foreach (var log in loggingEntries)
                    {
                        // Rows whose system reference is zero or less have no target in the
                        // external store and are queued for deletion instead of migration.
                        if (log.Systemreference > 0)
                        {
                            // Rows of the same system raised in the same calendar month share one
                            // key, and so one list and one bulk write.
                            var systemReferenceYearMonth = new LoggingMetadataDictKey(log.Systemreference, log.Eventraisedtimestamp.Year, log.Eventraisedtimestamp.Month);
                            if (!loggingMetadataDict.ContainsKey(systemReferenceYearMonth))
                                loggingMetadataDict[systemReferenceYearMonth] = new List<dtoLoggingMetadata>();

                            loggingMetadataDict[systemReferenceYearMonth].Add(new dtoLoggingMetadata()
                            {
                                Loggingid = log.Loggingid,
                                Metadata = log.Metadata
                            });

                            clearMetadataIdList.Add(log.Loggingid);
                        }
                        else
                        {
                            deleteEntriesIdList.Add(log.Loggingid);
                        }
                    }

                    // All groups are written inside one unit of work before any source row is
                    // updated or deleted.
                    UnitOfWorkHelpers.Run(_uow, (ISession _session) =>
                    {
                        foreach (var kvp in loggingMetadataDict)
                        {
                            var dictKey = kvp.Key;

                            ExtlogdbHelper.WriteBulkLoggingMetadataRecords(dictKey.Systemreference, dictKey.LogYear, dictKey.LogMonth, kvp.Value);
                        }

                    }, System.Data.IsolationLevel.ReadUncommitted);

                    // Drops the grouped lists before the next pass.
                    loggingMetadataDict.Clear();
                    loggingMetadataDict = null;
                }
                else
                {
                    allMigratedOrNonHandled = true;
                }

                var writeExtlogdbMilliseconds = sw.ElapsedMilliseconds;
                sw.Restart();

                // Runs on every pass, including the final empty one, where both id lists are empty
                // and neither loop runs.
                UnitOfWorkHelpers.Run(_uow, (ISession _session) =>
                {
                    // Chunks of 500 ids keep each IN parameter list bounded; deletion follows in
                    // its own chunks after all updates.
                    foreach (var chunk in clsHelper.Chunk(clearMetadataIdList, 500))
                    {
                        var query = _session.CreateSQLQuery("UPDATE dwadmin.logging SET metadata=null, metadataavailable=1 WHERE loggingid IN (:idList)");

                        query.SetParameterList("idList", chunk);

                        query.SetTimeout(360);
                        query.ExecuteUpdate();
                    }

                    foreach (var chunk in clsHelper.Chunk(deleteEntriesIdList, 500))
                    {
                        var query = _session.CreateSQLQuery("DELETE FROM dwadmin.logging WHERE loggingid IN (:idList)");

                        query.SetParameterList("idList", chunk);

                        query.SetTimeout(360);
                        query.ExecuteUpdate();
                    }

                }, System.Data.IsolationLevel.ReadUncommitted);

                var dbWriteMilliseconds = sw.ElapsedMilliseconds;

                // give other threads some room
                System.Threading.Thread.Sleep(1500);

                // Logged on every pass, including the final one, which reports 0 records.
                _log.InfoFormat("Migrated metadata of {0} logging records. (READ-DB:{1}ms, WRITE-FS:{2}ms, UPDATE-DB:{3}ms", loggingEntries.Count, dbReadMilliseconds, writeExtlogdbMilliseconds, dbWriteMilliseconds);

                sw.Stop();
                sw.Reset();

                if (allMigratedOrNonHandled)
                {
                    _log.Info("Migrate object history maintenance task: no more records found to migrate");
                    break;
                }
            }
        }

        /// <summary>
        /// Grouping key for the dictionary above; Equals compares all three fields.
        /// </summary>
        internal struct LoggingMetadataDictKey
        {
            internal LoggingMetadataDictKey(int systemReference, int logYear, int logMonth)
            {
                Systemreference = systemReference;
                LogYear = logYear;
                LogMonth = logMonth;
            }

            internal int Systemreference { get; set; }

            internal int LogYear { get; set; }

            internal int LogMonth { get; set; }

            public override bool Equals(object obj)
            {
                if (!(obj is LoggingMetadataDictKey))
                    return false;

                var _obj = (LoggingMetadataDictKey)obj;

                return this.Systemreference == _obj.Systemreference && this.LogYear == _obj.LogYear && this.LogMonth == _obj.LogMonth;
            }
        }

        /// <summary>
        /// Target of the AliasToBean transformer; its property names match the aliases in both SQL
        /// texts.
        /// </summary>
        internal class LoggingMetadataDbRecord
        {
            internal int Loggingid { get; set; }
            internal int Objectid { get; set; }
            internal int Systemreference { get; set; }
            internal DateTime Eventraisedtimestamp { get; set; }
            internal string Metadata { get; set; }
        }
    }
}
