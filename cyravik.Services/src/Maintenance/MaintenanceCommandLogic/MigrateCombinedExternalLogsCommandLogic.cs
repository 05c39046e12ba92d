/*
 * Moves log data out of the LiteDB files listed in the Extlogdb table with content type 0, then
 * deletes each file and its table row. For every file it copies the batchimportlog collection in
 * pages of at most 10000 records with their identity values cleared, and the loggingmetadata
 * collection grouped by system reference and by the year and month of the matching Logging row.
 * Writing goes through ExtlogdbHelper's bulk methods; reading one file, deleting its row and
 * deleting the file all happen inside one unit of work per file. One stopwatch times the three
 * stages, and the results are logged per file.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using LiteDB;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using static cyravik.Services.Maintenance.MaintenanceCommandLogic.MigrateObjectLogMetadataCommandLogic;

namespace cyravik.Services.Maintenance.MaintenanceCommandLogic
{
    internal class MigrateCombinedExternalLogsCommandLogic
    {
        private ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// This one unit of work instance is reused for the initial query and for every per-file
        /// pass.
        /// </summary>
        private UnitOfWork _uow = new UnitOfWork(null);

        internal void Run()
        {
            Stopwatch sw = new Stopwatch();
            long elapsedBatchimportRecords = 0;
            long elapsedObjectMetadataRecords = 0;
            long elapsedDbUpdate = 0;

            IList<Extlogdb> logDbList = null;
            UnitOfWorkHelpers.Run(_uow, _session =>
            {
                // Only rows with content type 0 are migrated, in ascending ID order.
                ICriteria criteria = _session.CreateCriteria<Extlogdb>()
                .Add(Restrictions.Eq("Logcontenttype", 0))
                .AddOrder(Order.Asc("Extlogdbid"));
                logDbList = criteria.List<Extlogdb>();

            }, IsolationLevel.ReadUncommitted);

            if (logDbList != null)
            {
                // An empty list logs a count of zero and migrates nothing.
                _log.InfoFormat("Migrating external logs from {0} external db files", logDbList.Count);

                foreach (Extlogdb extLogDbRecord in logDbList)
                {
                    string pathToLogDb = Path.Combine(extLogDbRecord.Server, extLogDbRecord.Path, extLogDbRecord.Filename);

                    _log.InfoFormat("Start migrating from external db file {0}", pathToLogDb);

                    // The file password stored on the row unlocks the LiteDB file; journal=false
                    // opens it without a journal.
                    string logdbConnectionString = string.Format("Filename={0};journal=false;Password={1}", pathToLogDb, extLogDbRecord.Filepwd);

                    sw.Restart();
                    UnitOfWorkHelpers.Run(_uow, _session =>
                    {

                        using (var logDB = new LiteDatabase(logdbConnectionString))
                        {

                            //batchimportlog
                            LiteDB.ILiteCollection<dtoBatchimportlog> liteDbBatchimportlog = logDB.GetCollection<dtoBatchimportlog>("batchimportlog");
                            int recordCount = liteDbBatchimportlog.Count();

                            _log.InfoFormat("Migrating {0} batch import log records ", recordCount);

                            int startIndex = 0;
                            int nrOfElements = 0;
                            // Pages through the collection by skip and limit: with 25000 records
                            // the pages hold 10000, 10000 and 5000, and startIndex advances once
                            // for each record actually returned.
                            while (startIndex < recordCount)
                            {
                                nrOfElements = Math.Min(10000, recordCount - startIndex);
                                // Find takes the filter, skip and limit; ToList materialises the
                                // page so its IDs can be cleared before the write.
                                IEnumerable<dtoBatchimportlog> batchimportlogRecords = liteDbBatchimportlog.Find(x => x.Batchimportlogid > 0, startIndex, nrOfElements).ToList();

                                foreach (dtoBatchimportlog batchImportLogEntry in batchimportlogRecords)
                                {
                                    startIndex++;

                                    //alles mit einem IDENTIY Feld schreiben 
                                    batchImportLogEntry.Batchimportlogid = 0;
                                }

                                // Every batch import page goes to the system reference, year and
                                // month of the source file's row.
                                ExtlogdbHelper.WriteBulkBatchimportlogRecords(extLogDbRecord.Systemreference.Systemreferenceid, extLogDbRecord.Logyear, extLogDbRecord.Logmonth, batchimportlogRecords.ToList());
                            }
                            elapsedBatchimportRecords = sw.ElapsedMilliseconds;
                            sw.Restart();

                            //loggingmetadata
                            LiteDB.ILiteCollection<dtoLoggingMetadata> liteDbLoggingMetadata = logDB.GetCollection<dtoLoggingMetadata>("loggingmetadata");
                            recordCount = liteDbLoggingMetadata.Count();

                            _log.InfoFormat("Migrating {0} object metadata log records ", recordCount);

                            startIndex = 0;
                            nrOfElements = 0;
                            while (startIndex < recordCount)
                            {
                                nrOfElements = Math.Min(10000, recordCount - startIndex);
                                IEnumerable<dtoLoggingMetadata> logMetadataRecords = liteDbLoggingMetadata.Find(x => x.Loggingid > 0, startIndex, nrOfElements);

                                // Unlike batch import logs, metadata is grouped by the year and
                                // month of the Logging row's event timestamp, so one page may be
                                // written to several targets.
                                Dictionary<LoggingMetadataDictKey, List<dtoLoggingMetadata>> metadataList = new Dictionary<LoggingMetadataDictKey, List<dtoLoggingMetadata>>();

                                foreach (dtoLoggingMetadata lmd in logMetadataRecords)
                                {
                                    startIndex++;

                                    //get loggingrecord:
                                    Logging logEntry = _session.Get<Logging>(lmd.Loggingid);

                                    // Metadata whose Logging row no longer exists is skipped, but
                                    // it still advances startIndex.
                                    if (logEntry != null)
                                    {
                                        LoggingMetadataDictKey key = new LoggingMetadataDictKey(extLogDbRecord.Systemreference.Systemreferenceid, logEntry.Eventraisedtimestamp.Year, logEntry.Eventraisedtimestamp.Month);
                                        if (!metadataList.ContainsKey(key))
                                            metadataList[key] = new List<dtoLoggingMetadata>();

                                        // Only the logging ID and the metadata text are copied
                                        // into a new record.
                                        metadataList[key].Add(new dtoLoggingMetadata() { Loggingid = logEntry.Loggingid, Metadata = lmd.Metadata });
                                    }
                                }

                                foreach (var kvp in metadataList)
                                {
                                    LoggingMetadataDictKey key = kvp.Key;
                                    ExtlogdbHelper.WriteBulkLoggingMetadataRecords(key.Systemreference, key.LogYear, key.LogMonth, kvp.Value);
                                }
                            }

                            elapsedObjectMetadataRecords = sw.ElapsedMilliseconds;
                            sw.Restart();
                        }

                        // Removal runs in the same unit of work as the copy, after both
                        // collections have been written.
                        _log.InfoFormat("Delete old extlogdb record and database file {0} (ID:{1})", pathToLogDb, extLogDbRecord.Extlogdbid);

                        //remove old logdb record and delete file
                        var query = _session.CreateQuery("DELETE FROM Extlogdb WHERE Extlogdbid=:id")
                              .SetInt32("id", extLogDbRecord.Extlogdbid);
                        query.ExecuteUpdate();

                        // The file is deleted after the using block has disposed the LiteDB
                        // database, so it is no longer held open.
                        File.Delete(pathToLogDb);
                        // This stage's time covers deleting the row and the file.
                        elapsedDbUpdate= sw.ElapsedMilliseconds;

                    }, IsolationLevel.ReadUncommitted);

                    _log.InfoFormat("Migrated old external log data from file {0}. Batchimportlogs:{1}ms, Object-Metadata:{2}ms, UPDATE-DB:{3}ms", pathToLogDb, elapsedBatchimportRecords, elapsedObjectMetadataRecords, elapsedDbUpdate);
                }
            }

            sw.Stop();
            sw.Reset();
        }
    }
}
