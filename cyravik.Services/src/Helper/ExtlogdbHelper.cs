/*
 * Keeps batch-import log entries and per-log-entry metadata strings in password-protected LiteDB
 * files, one file per registered system, content type, year and month. Every read and write first
 * resolves its database through GetLogDatabase. On a cache miss, that method loads or creates the
 * matching Extlogdb configuration row through NHibernate in its own unbound unit of work, ensures
 * the folder exists, opens the file and caches the open LiteDatabase. Callers then work on the
 * batchimportlog collection, queried by Batchimportsession, or the loggingmetadata collection,
 * read by id. DisposeExtDb disposes cached databases that leave the cache for any reason other
 * than explicit removal.
 */
using LiteDB;
using NHibernate.Criterion;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Static helpers only; every method shares the cached LiteDatabase instances created by
    /// GetLogDatabase.
    /// </summary>
    internal class ExtlogdbHelper
    {
        /// <summary>
        /// Returns one page of the entries for a batch import session and reports the session's
        /// full entry count through totalItemCount; the sort conditions are not applied.
        /// </summary>
        internal static List<dtoBatchimportlog> GetBatchImportLogRecords(Batchimports imp, int batchImportSessionId, List<Contract.Common.dvSortBatchImportLogs> sortConditionsCurrentlyIgnored, int pageSize, int pageNumber, out int totalItemCount)
        {
            // The file is picked by the import's creation year and month, so all entries of an
            // import land in one monthly file regardless of when they are written.
            LiteDatabase logdb = GetLogDatabase(imp.Systemreference.Systemreferenceid, ExtlogdbContentType.BatchImportLog, imp.Datecreated.Year, imp.Datecreated.Month);

            var col = logdb.GetCollection<dtoBatchimportlog>("batchimportlog");

            // Counts matches for the same query used below, so totalItemCount covers the whole
            // session rather than the returned page.
            totalItemCount = col.Count(Query.EQ("Batchimportsession", batchImportSessionId));

            // pageNumber should NOT start with index 0, so need to decrement if pageNumber greater 0
            if (pageNumber > 0)
            {
                // Pages are 1-based here, so page 3 becomes index 2; page 0 stays 0 and is treated
                // like page 1.
                pageNumber -= 1;
            }

            // Example: pageSize 20 and page 3 give start 40; with only 30 entries, 40 >= 30, so
            // the first page is returned instead of an empty list.
            int nextStartItemIndex = pageNumber * pageSize;
            if (nextStartItemIndex >= totalItemCount)
                nextStartItemIndex = 0;

            // Skips nextStartItemIndex matches and takes at most pageSize of them.
            var result = col.Find(Query.EQ("Batchimportsession", batchImportSessionId), nextStartItemIndex, pageSize).ToList();

            return result;
        }

        /// <summary>
        /// Appends one entry to the monthly file of the import's creation date.
        /// </summary>
        internal static void WriteBatchimportlogRecord(Batchimports imp, dtoBatchimportlog logEntry)
        {
            LiteDatabase logdb = GetLogDatabase(imp.Systemreference.Systemreferenceid, ExtlogdbContentType.BatchImportLog, imp.Datecreated.Year, imp.Datecreated.Month);

            var col = logdb.GetCollection<dtoBatchimportlog>("batchimportlog");

            col.Insert(logEntry);

            // Ensures the index used by the Batchimportsession count and find in
            // GetBatchImportLogRecords.
            col.EnsureIndex("Batchimportsession");
        }

        /// <summary>
        /// Same as the single-entry write, but for a list of entries.
        /// </summary>
        internal static void WriteBulkBatchimportlogRecords(Batchimports imp, IList<dtoBatchimportlog> logEntries)
        {
            LiteDatabase logdb = GetLogDatabase(imp.Systemreference.Systemreferenceid, ExtlogdbContentType.BatchImportLog, imp.Datecreated.Year, imp.Datecreated.Month);

            var col = logdb.GetCollection<dtoBatchimportlog>("batchimportlog");

            // Inserts in batches of 5000 documents.
            col.InsertBulk(logEntries, 5000);

            col.EnsureIndex("Batchimportsession");
        }

        /// <summary>
        /// Overload for callers that already know the system and target year and month instead of
        /// holding a Batchimports entity.
        /// </summary>
        internal static void WriteBulkBatchimportlogRecords(int systemReferenceId, int logYear, int logMonth, IList<dtoBatchimportlog> logEntries)
        {
            LiteDatabase logdb = GetLogDatabase(systemReferenceId, ExtlogdbContentType.BatchImportLog, logYear, logMonth);

            var col = logdb.GetCollection<dtoBatchimportlog>("batchimportlog");

            col.InsertBulk(logEntries, 5000);

            col.EnsureIndex("Batchimportsession");
        }



        /// <summary>
        /// Returns the metadata document whose id equals the Logging row's Loggingid, or null if
        /// none is stored.
        /// </summary>
        internal static dtoLoggingMetadata GetMetadataRecord(Objects o, Logging l)
        {
            dtoLoggingMetadata result = null;

            // Metadata is filed by the month in which the logged event was raised, so reads must
            // use the same timestamp as the write.
            LiteDatabase logdb = GetLogDatabase(o.Systemreference, ExtlogdbContentType.ObjectLog, l.Eventraisedtimestamp.Year, l.Eventraisedtimestamp.Month);
            if (logdb != null)
            {
                var col = logdb.GetCollection<dtoLoggingMetadata>("loggingmetadata");
                // FindById uses the document id, so this lookup relies on Loggingid being stored
                // as the document's id.
                result = col.FindById(l.Loggingid);
            }
            return result;
        }

        /// <summary>
        /// Stores one metadata string keyed by the logging row's id in the event month's object-log
        /// file.
        /// </summary>
        internal static void WriteLoggingMetadataRecord(Objects o, Logging l, string metadata)
        {
            LiteDatabase logdb = GetLogDatabase(o.Systemreference, ExtlogdbContentType.ObjectLog, l.Eventraisedtimestamp.Year, l.Eventraisedtimestamp.Month);

            var col = logdb.GetCollection<dtoLoggingMetadata>("loggingmetadata");

            // Indexes Loggingid before the insert.
            col.EnsureIndex("Loggingid");

            col.Insert(new dtoLoggingMetadata()
            {
                Loggingid = l.Loggingid,
                Metadata = metadata
            });
        }

        /// <summary>
        /// Bulk variant; a null or empty list returns before any database is resolved or created.
        /// </summary>
        internal static void WriteBulkLoggingMetadataRecords(int systemReference, int logYear, int logMonth, List<dtoLoggingMetadata> loggingMetadata)
        {
            if (loggingMetadata == null || loggingMetadata.Count == 0)
                return;

            LiteDatabase logdb = GetLogDatabase(systemReference, ExtlogdbContentType.ObjectLog, logYear, logMonth);

            var col = logdb.GetCollection<dtoLoggingMetadata>("loggingmetadata");

            col.InsertBulk(loggingMetadata, 5000);

            col.EnsureIndex("Loggingid");
        }


        /// <summary>
        /// Guards the whole lookup-or-create sequence in GetLogDatabase across threads.
        /// </summary>
        private static object _liteDbLockObject = new object();

        /// <summary>
        /// Stored as an int in Extlogdb.Logcontenttype and part of the cache key, so the numeric
        /// values must stay stable.
        /// </summary>
        internal enum ExtlogdbContentType
        {
            None = 0,
            ObjectLog = 1,
            BatchImportLog = 2
        }


        /// <summary>
        /// Get an existing logging database from cache or (if not in cache) from file
        /// The filename is determined by logcontenttype, year and month.
        /// </summary>
        private static LiteDatabase GetLogDatabase(int systemreference, ExtlogdbContentType requestedContentType, int logYear, int logMonth)
        {
            // Holding the lock through the cache miss ensures two threads do not both open the
            // same file or both insert a configuration row for the same month.
            lock (_liteDbLockObject)
            {
                // One cache entry per system, content type, year and month, matching the four
                // query restrictions below.
                string cacheKey = ConstValues.CACHEITEM_EXTLOGDB(systemreference, (int)requestedContentType, logYear, logMonth);
                var logdb = CacheHelper.Get<LiteDatabase>(cacheKey, "CACHEREGION_EXTLOGDB");
                if (logdb == null)
                {
                    // db is needed to read/write configuration - need a new UnboundUnitOfWork, otherwise unit of work mixture
                    UnboundUnitOfWork uow = new UnboundUnitOfWork();
                    // Runs with ReadUncommitted isolation in its own unit of work; the assignment
                    // to logdb inside the lambda is what the method returns.
                    UnboundUnitOfWorkHelpers.RunUnbound(uow, session =>
                    {
                        var criteria = session.CreateCriteria<Extlogdb>()
                            .Add(Restrictions.Eq("Systemreference.Systemreferenceid", systemreference))
                            .Add(Restrictions.Eq("Logcontenttype", (int)requestedContentType))
                            .Add(Restrictions.Eq("Logyear", logYear))
                            .Add(Restrictions.Eq("Logmonth", logMonth));

                        // Load or create the log db configuration
                        var extlogdb = criteria.UniqueResult<Extlogdb>();
                        // First use for this system and month: builds and saves a new
                        // configuration row.
                        if (extlogdb == null)
                        {
                            var regSys = session.Get<Registeredsystems>(systemreference);
                            // Produces the random password the new file is encrypted with; it is
                            // stored in the configuration row and reused on every later open.
                            var generator = new PasswordHelper.PasswordGenerator(8, 15, 1, 1, 1, 1);
                            // Batch import logs use the system's import log address as base
                            // folder, and any other content type uses the object log address.
                            string server = ((Func<string>)(() =>
                            {
                                switch (requestedContentType)
                                {
                                    case ExtlogdbContentType.BatchImportLog: return regSys.Importlogdbaddress;
                                    case ExtlogdbContentType.ObjectLog: default: return regSys.Objectlogdbaddress;
                                }
                            }))();
                            // Month is zero-padded, e.g. month 3 yields a name ending in
                            // "_03.logdb"; the prefix separates import logs from object logs.
                            string filename = ((Func<string>)(() =>
                            {
                                switch (requestedContentType)
                                {
                                    case ExtlogdbContentType.BatchImportLog: return $"implog_{systemreference}_{regSys.Systemguid}-{logYear}_{logMonth.ToString("d2")}.logdb";
                                    case ExtlogdbContentType.ObjectLog: default: return $"objlog_{systemreference}_{regSys.Systemguid}-{logYear}_{logMonth.ToString("d2")}.logdb";
                                }
                            }))();

                            // Path is the year, so files sit under the base folder in one
                            // subfolder per year.
                            extlogdb = new Extlogdb()
                            {
                                Systemreference = regSys,
                                Logcontenttype = (int)requestedContentType,
                                Logyear = logYear,
                                Logmonth = logMonth,
                                Server = server,
                                Path = logYear.ToString(),
                                Filename = filename,
                                Filepwd = generator.Generate()
                            };

                            // Create a new database configuration
                            session.Save(extlogdb);
                        }

                        // Build and assure database file and path
                        var path = Path.Combine(extlogdb.Server, extlogdb.Path);
                        // Creates the year folder on first use so the LiteDatabase constructor can
                        // create the file.
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }

                        // Full database filename
                        string dbFile = Path.Combine(path, extlogdb.Filename);
                        // Only logs the creation; LiteDatabase creates the missing file when
                        // opened.
                        if (!File.Exists(dbFile))
                        {
                            _log.InfoFormat("Creating external log database {0}.", dbFile);
                        }

                        // Force journal mode, otherwise temporary logdbjournal file required in folder
                        string connectionString = $"Filename={dbFile};journal=false;Password={extlogdb.Filepwd}";
                        // Journal is turned off so no extra journal file is written next to the
                        // database.
                        logdb = new LiteDatabase(connectionString);

                        // The cache policy decides lifetime; removal callbacks such as
                        // DisposeExtDb close the file.
                        CacheHelper.Set(cacheKey, logdb, ConstValues.ExtLogDbCacheItemPolicy, "CACHEREGION_EXTLOGDB");
                    }, IsolationLevel.ReadUncommitted);
                }
                // Returns the cached instance on a hit; the same object is shared by all callers.
                return logdb;
            }
        }

        /// <summary>
        /// Disposes a cached log database unless it was removed explicitly
        /// </summary>
        /// <param name="args"></param>
        internal static void DisposeExtDb(System.Runtime.Caching.CacheEntryRemovedArguments args)
        {
            // Matches the CacheEntryRemovedCallback signature of System.Runtime.Caching.
            switch (args.RemovedReason)
            {
                // An explicit removal leaves the database open; the code that removed it is left
                // to handle it.
                case System.Runtime.Caching.CacheEntryRemovedReason.Removed:
                    // no custom cleanup action
                    break;
                // Expiry, eviction and other removals close the LiteDatabase and release its file.
                default:
                    if (args.CacheItem.Value is IDisposable d)
                    {
                        d.Dispose();
                        d = null;
                    }

                    break;
            }
        }

        /// <summary>
        /// Also used by GetLogDatabase to report newly created database files.
        /// </summary>
        protected static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
    }
}
