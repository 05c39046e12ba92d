/*
 * Runs the search-index collection loop: it reads Waiting rows from the Indexworkerqueue table,
 * marks them InProgress, builds an IndexEntry for each "IND" row from object data, fields, version
 * fulltext, notes, paths and ACL rows, and queues "DEL" rows as bare removals, all onto
 * IndexWriterBackgroundTask.IndexWriterWorkerQueue. Static helpers let other code write a queue
 * row with status None and later switch it to Waiting, which also pulls the next pass forward. A
 * side task drains IndexFlagRemoverWorkerQueue and deletes those rows from the table. Every write
 * to the table runs under _indexWorkerQueueLock. Initialize runs before the loop to load the
 * forbidden object types and reset stale rows, and Cleanup sets StopSignal, which ends both loops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.SearchFunctions;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using Versions = cyravik.Data.Dal.Versions;
using Task = System.Threading.Tasks.Task;

namespace cyravik.Services.BackgroundTasks
{
    public class IndexDataCollectorBackgroundTask : IServerBackgroundTask
    {
        /// <summary>
        /// Static so that the static queue helpers can log through the same logger as the loop.
        /// </summary>
        protected static ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Object IDs whose queue rows should be deleted. CollectIndexDataForQueuedItems fills it
        /// for objects it could not load or whose type is forbidden, and the side task in
        /// RunTaskInNewThread drains it in passes of up to 500. IDs of zero or less are discarded
        /// when dequeued.
        /// </summary>
        internal static ConcurrentQueue<int> IndexFlagRemoverWorkerQueue = new ConcurrentQueue<int>();
        /// <summary>
        /// Set by Cleanup and checked at the top of every pass of both loops, so stopping takes
        /// effect only after the current sleep or batch finishes.
        /// </summary>
        internal static bool StopSignal = false;
        /// <summary>
        /// Exception type that the main loop logged last. A repeat of the same type is not logged
        /// again, and a successful pass resets it to null so that the next failure is logged.
        /// </summary>
        private Type _backgroundTaskExceptionType = null;
        /// <summary>
        /// Upper limit on rows fetched in one pass. A completely full batch suggests more rows are
        /// waiting, so the next pass is scheduled immediately.
        /// </summary>
        private static int _maxBatchSize = 1000;
        /// <summary>
        /// Object type IDs parsed in Initialize from the comma-separated "ForbiddenObjecttypes"
        /// restriction. It stays null when that restriction is absent and is read only after the
        /// same key check.
        /// </summary>
        private IEnumerable<int> _restrictedOtList;
        /// <summary>
        /// Serializes every write to the queue table across the static helpers, Initialize, the
        /// delete side task and the fetch-and-mark step of the main loop, so a status change cannot
        /// interleave with a fetch.
        /// </summary>
        private static object _indexWorkerQueueLock = new object();

        /// <summary>
        /// Upserts the queue row for one object. An existing row gets the new task and its status
        /// reset to None, and a missing row is created with None. The main loop only reads Waiting
        /// rows, so a row written here stays idle until ActivateIndexWorkerQueueCommand or the next
        /// Initialize sets it to Waiting. Errors are logged and swallowed, so the caller never sees
        /// a failure.
        /// </summary>
        internal static void WriteNewIndexWorkerQueueCommand(IndexWorkerQueueCommand cmd)
        {
            try
            {
                lock (_indexWorkerQueueLock)
                {
                    UnboundUnitOfWork uow = new UnboundUnitOfWork();
                    UnboundUnitOfWorkHelpers.RunUnbound(uow, (session) =>
                    {
                        // Get looks the row up by its identifier, which is the object ID. There is
                        // therefore at most one row per object, and a second command for the same
                        // object replaces the first task.
                        Indexworkerqueue workerentry =
                            session.Get<Indexworkerqueue>(cmd.Idxobject);
                        if (workerentry != null)
                        {
                            workerentry.Taskpending = cmd.Taskpending;
                            workerentry.Status = (int)cyravik.Contract.Common.dvIndexWorkerQueueStatus.None;
                            session.Update(workerentry);
                        }
                        else
                        {
                            workerentry = new Indexworkerqueue
                            {
                                Idxobject = cmd.Idxobject,
                                Taskpending = cmd.Taskpending,
                                Status = (int)cyravik.Contract.Common.dvIndexWorkerQueueStatus.None
                            };
                            session.Save(workerentry);
                        }
                    }, IsolationLevel.ReadUncommitted);
                }
            }
            catch (Exception e)
            {
                _log.Error(
                    $"Error adding object {cmd.Idxobject} to index worker queue with task {cmd.Taskpending}. Details: {e}");
            }
        }

        /// <summary>
        /// Moves an existing row from None to Waiting. If no row exists, nothing changes in the
        /// table.
        /// </summary>
        internal static void ActivateIndexWorkerQueueCommand(int objectId)
        {
            try
            {
                lock (_indexWorkerQueueLock)
                {
                    UnboundUnitOfWork uow = new UnboundUnitOfWork();
                    UnboundUnitOfWorkHelpers.RunUnbound(uow, (session) =>
                    {
                        Indexworkerqueue workerentry =
                            session.Get<Indexworkerqueue>(objectId);
                        if (workerentry != null)
                        {
                            workerentry.Status = (int)cyravik.Contract.Common.dvIndexWorkerQueueStatus.Waiting;
                            session.Update(workerentry);
                        }
                    }, IsolationLevel.ReadUncommitted);
                }
                // This runs outside the lock and even when no row was found. While the current
                // time is before _nextRuntime, the main loop sleeps 10 s at a time, so resetting
                // it here brings the next pass forward from as much as three minutes to about ten
                // seconds.
                _nextRuntime = System.DateTime.Now;
            }
            catch (Exception e)
            {
                _log.Error(
                    $"Error activating index worker queue command for object {objectId}. Details: {e}");
            }
        }                

        /// <summary>
        /// Input for WriteNewIndexWorkerQueueCommand. The main loop acts on the Taskpending values
        /// "IND" and "DEL", compared without regard to case.
        /// </summary>
        internal class IndexWorkerQueueCommand
        {
            internal int Idxobject { get; set; }
            internal string Taskpending { get; set; }
        }

        #region IServerBackgroundTask implementation

        /// <summary>
        /// Gibt immer true zurück -> die Hintergrundaufgabe wird immer in einem separaten Thread ausgeführt.
        /// </summary>
        public bool RunInSeparateThread => true;
       
        /// <summary>
        /// Used in the text of the main loop's error log.
        /// </summary>
        public string BackgroundTaskName => "IndexDataCollectorBackgroundTask";
        
        /// <summary>
        /// Im ersten Lauf nach Service-Start die IndexWorkerQueue bereinigen.
        /// </summary>
        public void Initialize()
        {
            // _restrictedOtList is filled only when this restriction exists, and
            // CollectIndexDataForQueuedItems checks the same key before reading the list.
            if (StaticObjects.Restrictions.ContainsKey("ForbiddenObjecttypes"))
            {
                _restrictedOtList = (StaticObjects.Restrictions["ForbiddenObjecttypes"].RestrictionValue ?? "").Split(',').Select(int.Parse);
            }

            // Rows left in None or InProgress when the service starts are set to Waiting so the
            // loop picks them up. This also includes None rows that were never activated. The
            // update has a 300 s timeout and logs the count only when rows changed.
            lock (_indexWorkerQueueLock)
            {

                UnitOfWork uow = new UnitOfWork();
                UnitOfWorkHelpers.Run(uow, (session) =>
                {
                    IQuery q = session.CreateQuery(
                        "UPDATE Indexworkerqueue q SET q.Status=:waitStatus WHERE q.Status IN (:noStatus,:inProgressStatus)");
                    q.SetInt32("waitStatus", (int)cyravik.Contract.Common.dvIndexWorkerQueueStatus.Waiting);
                    q.SetInt32("noStatus", (int)cyravik.Contract.Common.dvIndexWorkerQueueStatus.None);
                    q.SetInt32("inProgressStatus", (int)cyravik.Contract.Common.dvIndexWorkerQueueStatus.InProgress);
                    q.SetTimeout(300);
                    var updatedRows = q.ExecuteUpdate();
                    if (updatedRows > 0)
                    {
                        _log.InfoFormat("IndexDataCollector: Refreshing {0} stale items from IndexWorkerQueue", updatedRows);
                    }
                }, IsolationLevel.ReadUncommitted);
            }
        }

        /// <summary>
        /// Botch implementation only to fulfill interface requirements
        /// </summary>
        /// <returns></returns>
        public BackgroundTaskResult RunTask()
        {
            // Returns None and does no work; all processing happens in RunTaskInNewThread.
            return BackgroundTaskResult.None;
        }

        /// <summary>
        /// Start time of the latest pass that got past the waiting and back-pressure checks,
        /// exposed through LastRuntime.
        /// </summary>
        private static DateTime _lastRuntime = System.DateTime.Now;
        /// <summary>
        /// Earliest time of the next pass. The main loop sets it after each pass, and
        /// ActivateIndexWorkerQueueCommand sets it to now.
        /// </summary>
        private static DateTime _nextRuntime = System.DateTime.Now;

        /// <summary>
        /// Blocks the calling thread in the main loop until StopSignal is set. Before that loop
        /// starts, it launches one extra task that handles queue-row deletions.
        /// </summary>
        public void RunTaskInNewThread()
        {
            // Each pass of the side task takes up to 500 IDs, deletes their rows in one statement
            // under the lock and sleeps 3 s only when it took nothing. A backlog is therefore
            // drained without pauses, and a delete failure is logged.
            Task.Factory.StartNew(() =>
            {
                while (!StopSignal)
                {
                    List<int> removeIdList = new List<int>();
                    // j is fixed before dequeuing begins. With 1200 IDs queued, this pass takes
                    // 500 and the next pass starts at once.
                    for (int i = 0, j = Math.Min(IndexFlagRemoverWorkerQueue.Count, 500); i < j; i++)
                    {
                        int itemToDelete = 0;
                        if (IndexFlagRemoverWorkerQueue.TryDequeue(out itemToDelete))
                        {
                            if (itemToDelete > 0)
                                removeIdList.Add(itemToDelete);
                        }
                    }

                    if (removeIdList.Count > 0)
                    {
                        lock (_indexWorkerQueueLock)
                        {
                            try
                            {
                                UnitOfWork remUow = new UnitOfWork();
                                UnitOfWorkHelpers.Run(remUow, (remSession) =>
                                {
                                    IQuery remQuery =
                                        remSession.CreateQuery("DELETE FROM Indexworkerqueue q WHERE q.Idxobject IN (:removeIdList)")
                                             .SetParameterList("removeIdList", removeIdList)
                                             .SetTimeout(480);
                                    remQuery.ExecuteUpdate();
                                }, IsolationLevel.ReadUncommitted);
                            }
                            catch (Exception e)
                            {
                                _log.Error("Error while deleting from Indexworkerqueue", e);
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(3000);
                    }
                }
            });
            // The main loop reuses this one unit of work for every fetch.
            UnitOfWork uow = new UnitOfWork();

            while (!StopSignal)
            {
                // Until _nextRuntime arrives, the loop polls every 10 s, so a Waiting row is
                // noticed within about that time after activation.
                if (DateTime.Now < _nextRuntime)
                {
                    Thread.Sleep(10000);
                    continue;
                }

                // Back pressure: while the writer still has more than 2000 entries queued,
                // collection pauses 3 s at a time.
                if (IndexWriterBackgroundTask.IndexWriterWorkerQueue.Count > 2000)
                {
                    Thread.Sleep(3000);
                    continue;
                }

                _lastRuntime = DateTime.Now;
                int currentBatchSize = 0;

                try
                {
                    IList<Indexworkerqueue> workerList = null;

                    // Fetch and mark happen under one lock, so Waiting rows cannot change between
                    // the two steps. The query takes up to 1000 rows, highest object ID first.
                    // Marking them InProgress keeps this loop from fetching them again, because
                    // only Waiting rows are selected.
                    lock (_indexWorkerQueueLock)
                    {
                        UnitOfWorkHelpers.Run(uow, session =>
                        {
                            workerList = session.CreateCriteria<Indexworkerqueue>()
                                .Add(Restrictions.Eq("Status", (int)cyravik.Contract.Common.dvIndexWorkerQueueStatus.Waiting))
                                .SetMaxResults(_maxBatchSize)
                                .AddOrder(Order.Desc("Idxobject"))
                                .List<Indexworkerqueue>();
                            currentBatchSize = workerList.Count;
                            if (currentBatchSize > 0)
                            {
                                // The update runs in chunks of 250 to keep the IN lists bounded.
                                // For example, 1000 rows give four UPDATE statements.
                                foreach (var chunk in workerList.Chunk(250))
                                {
                                    IQuery q2 = session.CreateQuery(
                                        "UPDATE Indexworkerqueue SET Status=:newStatus WHERE Idxobject IN (:chunkList)");
                                    q2.SetInt32("newStatus", (int)cyravik.Contract.Common.dvIndexWorkerQueueStatus.InProgress);
                                    q2.SetParameterList("chunkList", chunk.Select(x => x.Idxobject));
                                    q2.SetTimeout(480);
                                    q2.ExecuteUpdate();
                                }
                            }
                        }, IsolationLevel.ReadUncommitted);
                    }

                    // The batch is split by task code. Rows with other codes were marked
                    // InProgress above but are not acted on here.
                    if (currentBatchSize > 0)
                    {
                        List<Indexworkerqueue> workerPlusList = workerList.Where(x => x.Taskpending.Equals("IND", StringComparison.InvariantCultureIgnoreCase)).ToList();
                        if (workerPlusList != null && workerPlusList.Count > 0)
                            CollectIndexDataForQueuedItems(workerPlusList);
                        List<Indexworkerqueue> workerMinusList = workerList.Where(x => x.Taskpending.Equals("DEL", StringComparison.InvariantCultureIgnoreCase)).ToList();
                        if (workerMinusList != null && workerMinusList.Count > 0)
                        {
                            foreach (Indexworkerqueue workerMinusItem in workerMinusList)
                            {
                                // A removal needs no object data, so only the object ID and "DEL"
                                // are passed to the writer.
                                IndexWriterBackgroundTask.IndexWriterWorkerQueue.Add(new IndexEntry
                                {
                                    Taskpending = "DEL",
                                    Objectid = workerMinusItem.Idxobject
                                });
                            }
                        }

                    }

                    _backgroundTaskExceptionType = null;

                    // With 1000 rows fetched, the next pass runs immediately. With 400 rows, it
                    // waits three minutes, unless ActivateIndexWorkerQueueCommand brings it
                    // forward.
                    if (currentBatchSize == _maxBatchSize)
                        _nextRuntime = DateTime.Now;
                    else
                        _nextRuntime = DateTime.Now.AddMinutes(3);
                }
                catch (Exception e)
                {
                    // An error is logged only when its type differs from the last logged one, so a
                    // fault that keeps failing does not flood the log. The loop then waits three
                    // minutes and sets _nextRuntime to now, so it retries right after the sleep.
                    try
                    {
                        if (e.GetType() != _backgroundTaskExceptionType)
                        {
                            _log.ErrorFormat(
                                "BackgroundTask: Error running task {0}. Details: {1}",
                                BackgroundTaskName, e);
                            _backgroundTaskExceptionType = e.GetType();
                        }
                    }
                    catch (Exception e2)
                    {
                        _log.ErrorFormat("IndexDataCollector: Error while generating error message. Details:{0}", e2);
                    }
                    Thread.Sleep(180000);
                    _nextRuntime = DateTime.Now;
                }

            }
        }

       /// <summary>
       /// Builds one IndexEntry per "IND" row. It loads objects, ACLs, versions, paths and notes
       /// for the whole batch with one query each, groups them by object ID, then walks the rows.
       /// When the list is non-empty, a null sentinel is queued afterwards even if an error
       /// occurred. The method returns the number of rows passed in, not the number of entries
       /// produced.
       /// </summary>
       private int CollectIndexDataForQueuedItems(IList<Indexworkerqueue> list)
       {
            // System identity (user 0, login "SYSTEM", import execution context) for the unit of
            // work, so the business connector calls below run under it.
            Usersessions sess = new Usersessions
            {
                Systemreference = 0,
                User = 0,
                Usergroup = 0,
                Userloginname = "SYSTEM",
                UiCulture = "en-GB",
                CurrentExecutionContext = cyravik.Data.Dal.ExecutionContext.DvImportContext
            };
            UnitOfWork uow = new UnitOfWork(sess, null, this);
            int currentObjectId = 0;
            Stopwatch sw;
            try
            {
                sw = new Stopwatch();
                sw.Start();
                UnitOfWorkHelpers.RunBusiness(uow, (session, bConnector) =>
                {
                    // Maps the queue rows to the object IDs used in every IN restriction below.
                    List<int> idList = StaticObjects.AutoMapperInstance.Map<IList<Indexworkerqueue>, List<int>>(list);

                    // Only objects with Deleteflag of 2 or less are loaded. The others miss
                    // objLookup later and are sent for removal from the queue.
                    IList<Objects> objList = session.CreateCriteria<Objects>()
                        .Add(Restrictions.In("Objectid", idList))
                        .Add(Restrictions.Le("Deleteflag", 2))
                        .AddOrder(Order.Desc("Objectid"))
                        .List<Objects>();

                    var objLookup = new Dictionary<int, Objects>();
                    // Each set starts with the object's own Abspath. Objectpaths rows are added to
                    // it later, and the set drops duplicates.
                    var objAbsPathLookup = new Dictionary<int, HashSet<string>>();
                    for (int i = 0; i < objList.Count; i++)
                    {
                        objLookup.Add(objList[i].Objectid, objList[i]);
                        objAbsPathLookup.Add(objList[i].Objectid, new HashSet<string> { objList[i].Abspath });

                    }

                    // The field list is the only per-object service call made before the main
                    // walk.
                    Dictionary<int, IList<dvObjectProperty>> fieldLookup = new Dictionary<int, IList<dvObjectProperty>>();
                    foreach (Objects currentObj in objList)
                    {
                        // All fields with their values, read-only, as the API gets them (the property list has no
                        // case of its own for indexing, and the writer needs the standard fields such as -203).
                        fieldLookup.Add(currentObj.Objectid, bConnector.Browsing.GetObjectPropertyList(currentObj, Contract.Operations.Browsing.GetObjectProperties.RequestPurpose.Api));
                    }

                    // Only ACL rows valid at this moment are loaded, meaning Validfrom is not
                    // after now and Validto is not before now.
                    var aclList = session.CreateCriteria<Aclsecurity>()
                        .Add(Restrictions.In("Secobject", idList))
                        .Add(Restrictions.Le("Validfrom", DateTime.Now))
                        .Add(Restrictions.Ge("Validto", DateTime.Now))
                        .List<Aclsecurity>();
                    var aclLookup = new Dictionary<int, List<Aclsecurity>>();
                    foreach (var grp in aclList.GroupBy(x => x.Secobject))
                    {
                        aclLookup.Add(grp.Key, grp.ToList());
                    }

                    // Hidden versions are skipped; a Versionhidden value that is null or 0 counts
                    // as visible.
                    var verList = session.CreateCriteria<Versions>()
                        .Add(Restrictions.In("Object", idList))
                        .Add(Restrictions.Or(Restrictions.IsNull("Versionhidden"),
                            Restrictions.Eq("Versionhidden", 0)))
                        .List<Versions>();
                    var verLookup = new Dictionary<int, List<Versions>>();
                    foreach (var grp in verList.GroupBy(x => x.Object))
                    {
                        verLookup.Add(grp.Key, grp.ToList());
                    }

                    var absPathList = session.CreateCriteria<Objectpaths>()
                        .Add(Restrictions.In("Object", idList))
                        .List<Objectpaths>();
                    foreach (Objectpaths ap in absPathList)
                    {
                        if (objAbsPathLookup.ContainsKey(ap.Object))
                            objAbsPathLookup[ap.Object].Add(ap.Abspath);
                    }

                    // Only notes with Notestate below 2 are indexed.
                    var noteList = session.CreateCriteria<Notes>()
                        .Add(Restrictions.In("Object", idList))
                        .Add(Restrictions.Lt("Notestate", 2))
                        .List<Notes>();
                    var noteLookup = new Dictionary<int, List<Notes>>();
                    foreach (var grp in noteList.GroupBy(x => x.Object))
                    {
                        noteLookup.Add(grp.Key, grp.ToList());
                    }

                    foreach (Indexworkerqueue worker in list)
                    {
                        // A row whose object was not loaded produces no entry, and its object ID
                        // is queued for deletion from the queue table.
                        if (!objLookup.ContainsKey(worker.Idxobject))
                        {
                            IndexFlagRemoverWorkerQueue.Enqueue(worker.Idxobject);
                            continue;
                        }

                        var currentObj = objLookup[worker.Idxobject];
                        currentObjectId = currentObj.Objectid;

                        // Objects of a forbidden type are likewise dropped from the queue without
                        // an entry.
                        if (StaticObjects.Restrictions.ContainsKey("ForbiddenObjecttypes"))
                        {
                            if (_restrictedOtList.Contains(currentObj.Objecttype))
                            {
                                IndexFlagRemoverWorkerQueue.Enqueue(worker.Idxobject);
                                continue;
                            }
                        }

                        IndexEntry entry = new IndexEntry
                        {
                            Objectid = currentObj.Objectid,
                            Objecttype = currentObj.Objecttype,
                            Systemreference = currentObj.Systemreference,
                            Taskpending = worker.Taskpending,
                            ObjectDetails = StaticObjects.AutoMapperInstance.Map<Objects, Contract.Dto.dtoObjectsBase>(currentObj),
                            Fields = fieldLookup[currentObj.Objectid],
                            Parentobject = currentObj.Parentobject
                        };
                        // Example: own path "/a/b" plus an extra path "/c" gives "/a/b /c". The
                        // order follows the set's enumeration.
                        if (objAbsPathLookup.ContainsKey(currentObj.Objectid))
                        {
                            entry.Abspath = string.Join(" ", objAbsPathLookup[currentObj.Objectid]);
                        }

                        // Metadata is one free-text string: core fields, dates as short dates in
                        // the current culture, optional values only when present, then every
                        // non-null extended attribute value. Null format arguments become empty
                        // text, and FilterWhiteSpaces plus Trim tidy the result.
                        StringBuilder sb = new StringBuilder();
                        // The type name is resolved per object through the business connector.
                        var typeName = bConnector.ObjectTypes.GetObjectType(currentObj.Objecttype).Name;
                        sb.AppendFormat("{0} {1} {2} {3} {4} {5} ", currentObj.Objectid, currentObj.Name,
                            currentObj.Description,
                            currentObj.Datecreated.ToShortDateString(), currentObj.Createdusername,
                            typeName);
                        if (currentObj.Dateedited.HasValue)
                            sb.AppendFormat("{0} ", currentObj.Dateedited.Value.ToShortDateString());
                        if (currentObj.Documentdate.HasValue)
                            sb.AppendFormat("{0} ", currentObj.Documentdate.Value.ToShortDateString());
                        if (!String.IsNullOrEmpty(currentObj.Editedusername))
                            sb.AppendFormat("{0} ", currentObj.Editedusername);
                        sb.AppendFormat("{0} {1} {2} {3} {4} ", currentObj.Barcode, currentObj.Documenttype,
                            currentObj.Externalvouchernumber, currentObj.Fileextension,
                            currentObj.Mailcc);
                        sb.AppendFormat("{0} {1} {2} {3} {4} ", currentObj.Mailfrom, currentObj.Mailmessageid,
                            currentObj.Mailsenddate.HasValue ? currentObj.Mailsenddate.Value.ToShortDateString() : null,
                            currentObj.Mailsubject, currentObj.Mailto);
                        sb.AppendFormat("{0} {1} {2} {3} {4} ",
                            currentObj.Transactionkey, currentObj.Transactiontype,
                            currentObj.Voucherdate.HasValue ? currentObj.Voucherdate.Value.ToShortDateString() : null,
                            currentObj.Vouchernumber, currentObj.Vouchertype);
                        // The five extended attribute collections are appended in a fixed order:
                        // ExCA, ExDA, ExNA, ExSA, ExTA.
                        foreach (var ex in currentObj.ExCA.Values)
                        {
                            if (ex.Value != null)
                                sb.AppendFormat("{0} ", ex.Value.ToString());
                        }
                        foreach (var ex in currentObj.ExDA.Values)
                        {
                            if (ex.Value != null)
                                sb.AppendFormat("{0} ", ex.Value.ToString());
                        }
                        foreach (var ex in currentObj.ExNA.Values)
                        {
                            if (ex.Value != null)
                                sb.AppendFormat("{0} ", ex.Value.ToString());
                        }
                        foreach (var ex in currentObj.ExSA.Values)
                        {
                            if (ex.Value != null)
                                sb.AppendFormat("{0} ", ex.Value.ToString());
                        }
                        foreach (var ex in currentObj.ExTA.Values)
                        {
                            if (ex.Value != null)
                                sb.AppendFormat("{0} ", ex.Value.ToString());
                        }
                        entry.Metadata = sb.FilterWhiteSpaces().ToString().Trim();

                        // Content joins, for each visible version, its file fulltext and its
                        // comment, separated by spaces. Any read failure leaves Content unset for
                        // this object, but the entry is still queued.
                        if (verLookup.ContainsKey(worker.Idxobject))
                        {
                            try
                            {
                                StringBuilder sbV = new StringBuilder();
                                foreach (Versions ver in verLookup[worker.Idxobject])
                                {
                                    string fulltext = FulltextHelper.ReadFulltextFromFile(session, ver);
                                    if (!string.IsNullOrEmpty(fulltext))
                                    {
                                        sbV.Append(fulltext.Trim());
                                        sbV.Append(" ");
                                    }

                                    if (!string.IsNullOrEmpty(ver.Versioncomment))
                                    {
                                        sbV.Append(ver.Versioncomment);
                                        sbV.Append(" ");
                                    }

                                }
                                if (sbV.Length > 0) 
                                {
                                    entry.Content = sbV.FilterWhiteSpaces().ToString().Trim();                                   
                                }
                            }
                            catch (Exception e)
                            {
                                _log.WarnFormat("IndexDataCollector: Could not read fulltext data. Current object id: {0} / Details:{1}", currentObjectId, e);
                            }
                        }

                        // Each note is converted from RTF or HTML to plain text. A note that fails
                        // conversion is logged and skipped, and the remaining notes are kept.
                        if (noteLookup.ContainsKey(worker.Idxobject))
                        {
                            StringBuilder sbIdx = new StringBuilder();
                            foreach (Notes nte in noteLookup[worker.Idxobject])
                            {
                                if (string.IsNullOrEmpty(nte.Notetext)) continue;
                                try
                                {
                                    sbIdx.Append(new HtmlHelper().GetPlainTextFromRtfOrHtml(nte.Notetext));
                                    sbIdx.Append(" ");
                                }
                                catch (Exception e)
                                {
                                    _log.Error($"IndexDataCollector: Error while converting notes for note ID {nte.Noteid} to plain text. Details: {e.Message}");
                                }
                            }
                            if (sbIdx.Length > 0)
                            {
                                entry.Notes = sbIdx.FilterWhiteSpaces().ToString().Trim();                                
                            }
                        }

                        // ACL tokens: a rule gives "R<rule>", a user with a right above 0 gives
                        // "U<user>", and a user with right 0 gives "D<user>". Rule 5, user 12 with
                        // right 3 and user 7 with right 0 give "R5 U12 D7". Rows that match none
                        // of these add nothing, and no rows give an empty string.
                        List<string> aclList2 = new List<string>();
                        if (aclLookup.ContainsKey(worker.Idxobject))
                        {
                            foreach (Aclsecurity acl in aclLookup[worker.Idxobject])
                            {
                                if (acl.Secrule > 0)                                
                                    aclList2.Add($"R{acl.Secrule}");                                    
                                else if (acl.Secuser > 0 && acl.Secright > 0)
                                    aclList2.Add($"U{acl.Secuser}"); // has rights but not really needed and therefore tested separately
                                else if (acl.Secuser > 0 && acl.Secright == 0)
                                    aclList2.Add($"D{acl.Secuser}");
                            }
                        }
                        entry.Acl = string.Join(" ", aclList2);

                        // One entry per loaded, allowed object is queued for
                        // IndexWriterBackgroundTask.
                        IndexWriterBackgroundTask.IndexWriterWorkerQueue.Add(entry);
                    }

                }, IsolationLevel.ReadUncommitted);

                _log.DebugFormat("IndexDataCollector: Processed {0} objects in {1} ms", list.Count, sw.ElapsedMilliseconds);
                sw.Stop();
            }
            catch (Exception e)
            {
                // A failure aborts the rest of the batch. Entries already queued stay queued, and
                // currentObjectId names the last object reached.
                _log.ErrorFormat("IndexDataCollector: Error while CollectIndexDataForQueuedItems. Current object id: {0} / Details:{1}", currentObjectId, e);
            }

            // The null sentinel is queued after both success and failure, so the writer commits
            // whatever was queued for this batch.
            if (list != null)
            {
                if (list.Count > 0)
                    IndexWriterBackgroundTask.IndexWriterWorkerQueue.Add(null); // passing empty entry as sentinel to trigger a commit
                return list.Count;
            }
            else
                return 0;
        }


        /// <summary>
        /// Only sets StopSignal. Both loops end at their next check, which in the error path can
        /// come after a three-minute sleep.
        /// </summary>
        public void Cleanup()
        {
            StopSignal = true;
        }

        #endregion

        /// <summary>
        /// Gibt die Zeit des letzten Laufes zurück.
        /// </summary>
        public DateTime LastRuntime
        {
            // Static, so its value is shared by every instance. Before the first pass it holds the
            // time the type was first used.
            get { return _lastRuntime; }
        }
    }
}
