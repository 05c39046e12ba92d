/*
 * Keeps object path data up to date on a one-minute timer, working on objects whose Updateabspath
 * flag is 1. Each tick first handles up to 500 flagged root objects, then up to 500 flagged
 * objects whose parent is not flagged. For each object it rebuilds Abspath, Otpath and Lvl, sets
 * the flag to 2, recalculates auto-calculated fields, and rewrites its Objectpaths rows, including
 * paths reached through object relations. Children and relation targets that need the same
 * treatment are put on a static queue; a long-running consumer started in Initialize sets their
 * flag back to 1 so a later tick picks them up. A static write-lock dictionary, shared with other
 * classes through AddWriteLock and RemoveWriteLock, makes maintenance skip objects that another
 * writer holds, and Initialize must run before RunTaskInNewThread because it creates the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Common;
using cyravik.Services.Configuration;
using cyravik.Services.Helper;
using cyravik.Services.History;
using cyravik.Services.ObjectFunctions;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using Task = System.Threading.Tasks.Task;

namespace cyravik.Services.BackgroundTasks
{
    public class ObjectBackgroundTask : IServerBackgroundTask
    {
        /// <summary>
        /// Set whenever a tick processed at least one object, so the "finished" info message is
        /// logged only once, on the first empty tick after a run of work.
        /// </summary>
        private bool _isDirty = false;
        /// <summary>
        /// Starts at construction time and is refreshed at the start of each tick, after the queue
        /// wait.
        /// </summary>
        private DateTime _lastRuntime = DateTime.Now;
        protected static ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// RunMaintenance adds to this queue and the consumer loop in Initialize takes from it.
        /// Each element holds the ids that must have their flag set back to 1.
        /// </summary>
        private static BlockingCollection<SubItemFlagElement> SubItemFlagQueue = new BlockingCollection<SubItemFlagElement>();
        /// <summary>
        /// Keyed by object id. An entry means some writer currently holds that object, and
        /// RunMaintenance skips any object it cannot add here.
        /// </summary>
        private static ConcurrentDictionary<Int32, ObjectWriteLockElement> ObjectWriteLockDictionary = new ConcurrentDictionary<Int32, ObjectWriteLockElement>();

        /// <summary>
        /// DateAdded lets AddWriteLock find entries older than two minutes; SourceClass only
        /// appears in the warning logged when such an entry is removed.
        /// </summary>
        private class ObjectWriteLockElement
        {
            internal int ObjectId;
            internal DateTime DateAdded;
            internal string SourceClass;

        }
        /// <summary>
        /// ObjectId is used only in log messages; SubItemFlagToFlag holds the ids whose flag the
        /// consumer sets to 1.
        /// </summary>
        private struct SubItemFlagElement
        {
            internal int ObjectId;
            internal List<int> SubItemsToFlag;
        }

        /// <summary>
        /// Lets other code ask for an earlier run. It does nothing until Initialize has created the
        /// timer.
        /// </summary>
        public static void TriggerObjectBackgroundTask()
        {
            if (_timer != null)
            {
                _timer.TriggerNextRuntime();
            }
        }

        /// <summary>
        /// Returns true; the work is driven by the timer that RunTaskInNewThread starts, not by
        /// RunTask.
        /// </summary>
        public bool RunInSeparateThread { get => true; }
        public string BackgroundTaskName { get => nameof(ObjectBackgroundTask); }

        /// <summary>
        /// Starts the queue consumer and creates the timer, but does not start the timer.
        /// </summary>
        public void Initialize()
        {
            // The consumer blocks for the whole lifetime of the task, so it is started with the
            // long-running option instead of occupying a short pool task.
            Task.Factory.StartNew(() =>
            {
                // The consuming enumerator blocks until an element arrives. MoveNext returns false
                // only after Cleanup has called CompleteAdding and the queue is empty, which ends
                // the loop.
                using (var enumerator = SubItemFlagQueue.GetConsumingEnumerable().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SubItemFlagElement element = enumerator.Current;
                        // Each element gets its own unit of work, and the catch below logs any
                        // failure and lets the loop go on to the next element.
                        var unitOfWork = new UnitOfWork(null);
                        try
                        {
                        UnitOfWorkHelpers.Run(unitOfWork, subThreadSession =>
                        {
                            int flaggedItems = 0;
                            // Keeps each IN list to at most 500 ids; for example, 1,234 ids become
                            // three updates of 500, 500 and 234 rows.
                            foreach (var objChunk in element.SubItemsToFlag.Chunk(500))
                            {
                                // Setting the flag back to 1 makes MaintainSubObjects select these
                                // objects on a later tick, because their parent no longer has flag
                                // 1.
                                flaggedItems += subThreadSession.CreateQuery("UPDATE Objects o SET o.Updateabspath=1 WHERE o.Objectid IN (:objList)")
                                .SetParameterList("objList", objChunk)
                                .ExecuteUpdate();
                            }
                            _log.DebugFormat("ObjectMaintainerBackgroundTask: Triggered {0} sub items (or links) for object {1}", flaggedItems, element.ObjectId);
                        }, IsolationLevel.ReadUncommitted);
                        }
                        catch (Exception ex)
                        {
                            _log.Error($"ObjectMaintainerBackgroundTask: Error flagging sub items for object {element.ObjectId}", ex);
                        }
                    }
                }
            }, TaskCreationOptions.LongRunning);
            // 60,000 ms is one minute between ticks, unless TriggerNextRuntime brings the next run
            // forward.
            int intervalInMilliseconds = 60000;
            _timer = new BackgroundTaskTimer(intervalInMilliseconds);
            _timer.ElapsedAction += new System.Timers.ElapsedEventHandler(_timer_ElapsedAction);
        }

        /// <summary>
        /// Runs the maintenance pass on each timer tick. Any exception is logged, and the remaining
        /// work is left flagged for later ticks.
        /// </summary>
        private void _timer_ElapsedAction(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Waits while more than 10 elements are queued, checking every 10 s, so that new
            // selections do not run far ahead of the consumer that flags the sub items.
            while (SubItemFlagQueue.Count > 10)
            {
                Thread.Sleep(10000);
            }
            _lastRuntime = DateTime.Now;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            var rootItemsProcessed = new List<ObjectsMaintenance>();
            try
            {
                // Roots go first. Once a root has flag 2, its already-flagged children satisfy the
                // parent condition in MaintainSubObjects during the same tick.
                rootItemsProcessed.AddRange(MaintainRootObjects());
                var subItemsProcessed = MaintainSubObjects();
                rootItemsProcessed.AddRange(subItemsProcessed);
                // Each tick handles at most 500 roots and 500 sub objects. If anything was done,
                // the next run is brought forward so a backlog is worked off in quick succession,
                // and the security job is triggered.
                if (rootItemsProcessed.Count > 0)
                {
                    _log.DebugFormat("ObjectMaintainer: Processed {0} objects in {1} ms", rootItemsProcessed.Count, sw.ElapsedMilliseconds);
                    SecurityBackgroundTask.TriggerSecurityJob();
                    _timer.TriggerNextRuntime();
                    _isDirty = true;
                }
                else
                {
                    if (_isDirty)
                    {
                        _log.Info("Finished ObjectMaintainer for all objects");
                        _isDirty = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("ObjectMaintainer: Error running task", ex);
            }
            sw.Stop();
        }

        /// <summary>
        /// Returns None without doing any work, because the real work runs in the timer handler.
        /// </summary>
        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }
        /// <summary>
        /// Starts the timer. _timer must already have been created by Initialize.
        /// </summary>
        public void RunTaskInNewThread()
        {
            _timer.Start();
        }

        /// <summary>
        /// CompleteAdding lets the consumer loop end once the elements already queued have been
        /// handled.
        /// </summary>
        public void Cleanup()
        {
            SubItemFlagQueue.CompleteAdding();
            if (_timer != null && _timer.Enabled)
            {
                _timer.Stop();
            }
        }
        public DateTime LastRuntime => _lastRuntime;


        /// <summary>
        /// Selects, with plain SQL, the ids of flagged objects whose parentobject is 0 or less,
        /// highest id first and at most 500, then loads them as maintenance entities. If no id
        /// matches, maintenanceList stays null and RunMaintenance returns an empty list.
        /// </summary>
        private List<ObjectsMaintenance> MaintainRootObjects()
        {
            List<ObjectsMaintenance> result = new List<ObjectsMaintenance>();
            IList<ObjectsMaintenance> maintenanceList = null;
            var unitOfWork = new UnitOfWork(null);
            UnitOfWorkHelpers.Run(unitOfWork, session =>
            {
                string sql = @"SELECT o.objectid FROM dwadmin.objects o WHERE o.updateabspath=1 AND o.parentobject <= 0 ORDER BY o.objectid DESC";
                IList<int> searchIds = session.CreateSQLQuery(sql)
                .SetMaxResults(500)
                .List<int>();
                if (searchIds.Count > 0)
                {
                    maintenanceList = session.CreateQuery("FROM ObjectsMaintenance o WHERE o.Objectid IN (:objIds)")
                    .SetParameterList("objIds", searchIds)
                    .List<ObjectsMaintenance>();
                }
            }, IsolationLevel.ReadCommitted);
            result = RunMaintenance(maintenanceList, true);
            return result;
        }

        /// <summary>
        /// Loads up to 500 flagged objects whose parent is not flagged. JOIN FETCH brings in the
        /// parent, whose Abspath, Otpath, Objectid and Objecttype RunMaintenance uses to build the
        /// child's paths.
        /// </summary>
        private List<ObjectsMaintenance> MaintainSubObjects()
        {


            IList<ObjectsMaintenance> maintenanceList = null;
            var unitOfWork = new UnitOfWork(null);
            UnitOfWorkHelpers.Run(unitOfWork, session =>
            {
                maintenanceList = session.CreateQuery("FROM ObjectsMaintenance o JOIN FETCH o.Parentobject WHERE o.Updateabspath=1 AND o.Parentobject.Updateabspath<>1 ORDER BY o.Objectid DESC")
                .SetMaxResults(500)
                .List<ObjectsMaintenance>();
            }, IsolationLevel.ReadCommitted);
            var result = RunMaintenance(maintenanceList, false);
            return result;
        }

        /// <summary>
        /// Processes each object in its own transaction on one shared unit of work. It returns the
        /// objects whose transaction body completed; objects skipped because of a write lock stay
        /// at flag 1 for a later tick.
        /// </summary>
        private List<ObjectsMaintenance> RunMaintenance(IList<ObjectsMaintenance> maintenanceList, bool isRootList)
        {
            var result = new List<ObjectsMaintenance>();
            // Caches the relation paths found for each related object id across the whole list, so
            // AddLinksToAbspathSet does not query the same id twice.
            var cachedAbspaths = new Dictionary<int, HashSet<string>>();
            if (maintenanceList == null)
            {
                return result;
            }
            // These lookup buffers are keyed by object type id and last only for this call; an
            // empty autocalc list is buffered too.
            var bufferedObjectTypes = new Dictionary<int, Objecttypes>();
            var bufferedAutoCalcFields = new Dictionary<int, IList<Objecttypedefinition>>();
            var unitOfWork = new UnitOfWork(null);
            foreach (var o in maintenanceList)
            {
                var newLockElement = new ObjectWriteLockElement { ObjectId = o.Objectid, DateAdded = DateTime.Now, SourceClass = GetType().Name };
                // If another writer holds the object, it is skipped. Its flag is left at 1, so a
                // later tick selects it again.
                if (!ObjectWriteLockDictionary.TryAdd(o.Objectid, newLockElement))
                {
                    continue;
                }
                Usersessions dummyUserSession = null;
                XmlTemplateProcessor.XmlTemplateProcessingInstruction xmlTemplateInstruction = null;
                try
                {
                    UnitOfWorkHelpers.Run(unitOfWork, session =>
                    {
                        // The old values are kept so that hasChanges can tell whether the paths
                        // moved.
                        var beforeAbspath = o.Abspath;
                        var beforeOtpath = o.Otpath;
                        if (isRootList)
                        {
                            o.Abspath = ".";
                            o.Otpath = ".";
                            o.Lvl = 0;
                        }
                        else
                        {
                            // Example: a parent with Abspath ".5.", Objectid 12, Otpath ".3." and
                            // Objecttype 7 gives Abspath ".5.12." and Otpath ".3.7.". Lvl is then
                            // 2, the number of non-empty segments in Otpath. A root child gets Lvl
                            // 1 the same way.
                            o.Abspath = $"{o.Parentobject.Abspath}{o.Parentobject.Objectid}.";
                            o.Otpath = $"{o.Parentobject.Otpath}{o.Parentobject.Objecttype}.";
                            o.Lvl = o.Otpath.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length;
                        }
                        var hasChanges = beforeAbspath != o.Abspath || beforeOtpath != o.Otpath;
                        // Flag 2 takes the object out of both selection queries and lets its
                        // flagged children qualify as sub objects.
                        o.Updateabspath = 2;
                        session.Update(o);
                        // The row was changed through the maintenance entity, so the cached
                        // Objects entry for the same id is evicted from the session factory.
                        StaticObjects.GlobalThreadBoundDatabaseSessionFactory.Evict(typeof(Objects), o.Objectid);
                        Objecttypes objecttype = null;
                        IList<Objecttypedefinition> autocalcFields = null;
                        if (bufferedObjectTypes.ContainsKey(o.Objecttype))
                        {
                            objecttype = bufferedObjectTypes[o.Objecttype];
                        }
                        else
                        {
                            objecttype = session.Get<Objecttypes>(o.Objecttype);
                            bufferedObjectTypes[o.Objecttype] = objecttype;
                        }
                        if (bufferedAutoCalcFields.ContainsKey(o.Objecttype))
                        {
                            autocalcFields = bufferedAutoCalcFields[o.Objecttype];
                        }
                        else
                        {
                            // Selects the definitions of this type that have bit 16 set in
                            // Autocalc. The mask comparison matches any value with that bit set,
                            // whatever its other bits.
                            autocalcFields = session.CreateQuery(@"
                            FROM Objecttypedefinition otd
                            WHERE otd.Objecttype = :ot
                            AND otd.Autocalc & :autocalc = :autocalc")
                            .SetParameter("ot", objecttype)
                            .SetParameter("autocalc", 16)
                            .List<Objecttypedefinition>();
                            bufferedAutoCalcFields[o.Objecttype] = autocalcFields;
                        }
                        if (autocalcFields != null && autocalcFields.Count > 0)
                        {

                            // Loads the full Objects entity and copies the new paths onto it, so
                            // the autocalc logic sees the recomputed paths.
                            Objects myCompleteObject = session.Get<Objects>(o.Objectid);
                            myCompleteObject.Abspath = o.Abspath;
                            myCompleteObject.Otpath = o.Otpath;
                            // Builds a synthetic admin session with User and Usergroup set to the
                            // object id. It is also used for the event log entry and, later, for
                            // the template processor.
                            dummyUserSession = new Usersessions
                            {
                                CurrentExecutionContext = cyravik.Data.Dal.ExecutionContext.DvImportContext,
                                IsAdmin = 1,
                                User = o.Objectid,
                                Usergroup = o.Objectid,
                                Userloginname = "SYSTEM",
                                Usergroupname = "SYSTEM",
                                Sessiontype = 0,
                                Systemreference = o.Systemreference
                            };
                            var buCon = new BusinessConnector(new BusinessContext(session, dummyUserSession));
                            // A failed autocalc is only logged as a warning; path and link
                            // maintenance for the object still continues.
                            try
                            {
                                var editOperation = buCon.ObjectFunctions.CopyAdvancedObjectProperties(BusinessObjectFunctions.ObjectOperation.ObjectMaintenance, myCompleteObject, myCompleteObject);
                                // Only a real change is saved and logged as an AUTOCALC event. If
                                // the type has an XML template, the template is run after the
                                // transaction and after the lock is released.
                                if (editOperation.IsDirty)
                                {
                                    myCompleteObject.Updateabspath = 2;
                                    session.Update(myCompleteObject);
                                    var dump = buCon.Browsing.GetObjectMetadataDump(myCompleteObject);
                                    EventLogger.LogEvent(session, myCompleteObject, 0, dump, "AUTOCALC", dummyUserSession, dvEvent.EditObjectDetails);
                                    if (!string.IsNullOrEmpty(objecttype.Xmltemplate))
                                    {
                                        xmlTemplateInstruction = new XmlTemplateProcessor.XmlTemplateProcessingInstruction
                                        {
                                            ObjectId = myCompleteObject.Objectid,
                                            ObjectTypeId = myCompleteObject.Objecttype,
                                            BaseObjectIsNew = false
                                        };
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.WarnFormat("Error calculating AutoCalc value for ID {0}: {1}", o.Objectid, ex.Message);
                            }
                        }

                        // Collects the ids taken from the new Abspath plus the object's own id.
                        // Relation paths are looked up for all of these ids.
                        var parentIds = clsHelper.GetListFromCommaSeparatedStringOfNumbers(o.Abspath).ToList();
                        parentIds.Add(o.Objectid);
                        var myFoundPaths = new Dictionary<int, HashSet<string>>();
                        // abspaths receives every path reached through relations into these ids,
                        // and myFoundPaths receives the same paths grouped by related id. Those
                        // groups are merged into the cache for the objects that follow.
                        HashSet<string> abspaths = AddLinksToAbspathSet(session, parentIds, myFoundPaths, cachedAbspaths);
                        foreach (var key in myFoundPaths.Keys) 
                        {
                            cachedAbspaths[key] = myFoundPaths[key];
                        }
                        ICriteria findCriteria = session.CreateCriteria<Objectpaths>().Add(Restrictions.Eq("Object", o.Objectid));
                        IList<Objectpaths> existingPaths = findCriteria.List<Objectpaths>();
                        // Compares the stored rows with the computed set. Matches are kept and
                        // removed from the set, rows not in the set are deleted, and what is left
                        // in the set is inserted below, so the stored rows end up equal to the
                        // set.
                        foreach (var existingPath in existingPaths)
                        {
                            if (abspaths.Contains(existingPath.Abspath))
                            {
                                abspaths.Remove(existingPath.Abspath);
                            }
                            else
                            {
                                session.Delete(existingPath);
                            }
                        }
                        foreach (var abspath in abspaths)
                        {
                            var objPath = new Objectpaths
                            {
                                Object = o.Objectid,
                                Abspathtype = 1,
                                Abspath = abspath
                            };
                            session.Save(objPath);
                        }
                        // Sub items are queued when the paths changed, or when the object type
                        // always asks for sub maintenance.
                        if (hasChanges || (objecttype != null && objecttype.Submaintenanceonobjectchange == 1))
                        {
                            // The object and every id that appeared as a relation target while its
                            // paths were built are excluded from flagging. For example, if the
                            // object relates to one of its own ancestors, that ancestor is not
                            // re-flagged.
                            HashSet<int> allLinks = new HashSet<int> { o.Objectid };
                            foreach (var key in myFoundPaths.Keys)
                            {
                                allLinks.Add(key);
                            }
                            // Selects direct children plus relation targets of this object, but
                            // only those at flag 0. UNION removes duplicates between the two
                            // parts.
                            var submaintenanceQuery = session.CreateSQLQuery(@"
                    SELECT objectid FROM dwadmin.objects WHERE parentobject=:objId AND updateabspath=0
                    UNION SELECT objectid FROM dwadmin.objects WHERE objectid in (select relatedobject from dwadmin.objectrelations where sourceobject=:objId) AND updateabspath=0")
                            .SetInt32("objId", o.Objectid);
                            System.Collections.IList subitems = submaintenanceQuery.List();
                            var subitemsList = new HashSet<int>();
                            foreach (var subitem in subitems)
                            {
                                subitemsList.Add(Convert.ToInt32(subitem));
                            }

                            // Only a non-empty list is queued. The consumer thread does the actual
                            // flag update later, in its own transaction.
                            SubItemFlagElement newElement = new SubItemFlagElement { ObjectId = o.Objectid, SubItemsToFlag = subitemsList.Except(allLinks).ToList() };
                            if (newElement.SubItemsToFlag.Count > 0)
                            {
                                SubItemFlagQueue.Add(newElement);
                            }

                        }
                        result.Add(o);
                    }, IsolationLevel.ReadCommitted);

                }
                finally
                {
                    // The lock is released whether or not the transaction body threw.
                    ObjectWriteLockDictionary.TryRemove(o.Objectid, out _);
                }
                // Both values are set only when autocalc changed the object and its type has an
                // XML template.
                if (xmlTemplateInstruction != null && dummyUserSession != null)
                {
                    try
                    {
                        XmlTemplateProcessor templateProcessor = new XmlTemplateProcessor(dummyUserSession, xmlTemplateInstruction);
                        templateProcessor.ProcessTemplates();
                        // After the templates have run, the flag is set to 2 again and the cached
                        // Objects entry is evicted, so the row ends at flag 2 whatever the
                        // template run wrote.
                        UnitOfWorkHelpers.Run(unitOfWork, session =>
                        {
                            IQuery update = session.CreateQuery("UPDATE Objects SET Updateabspath=:secMaint WHERE Objectid=:objWithTempl")
                                .SetInt32("secMaint", 2)
                                .SetInt32("objWithTempl", xmlTemplateInstruction.ObjectId);
                            update.ExecuteUpdate();
                            StaticObjects.GlobalThreadBoundDatabaseSessionFactory.Evict(typeof(Objects), xmlTemplateInstruction.ObjectId);
                        }, IsolationLevel.ReadUncommitted);
                    }
                    catch (Exception)
                    {
                        // A failure is logged with the object id only, and the loop moves on to
                        // the next object.
                        _log.Error($"Error executing XML template by object maintenance on object ID {xmlTemplateInstruction.ObjectId}");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns every path formed by an object that has a relation to one of myPathIds: that
        /// source's Abspath followed by its id. For example, source 40 with Abspath ".8." gives
        /// ".8.40.". It then recurses over the ids in each new path, unless any of them is already
        /// a key in myAbspathSet, which stops repeats and cycles. Ids with no incoming relation get
        /// no key, so they are queried again on later calls.
        /// </summary>
        private HashSet<string> AddLinksToAbspathSet(ISession session, List<int> myPathIds, Dictionary<int, HashSet<string>> myAbspathSet, Dictionary<int, HashSet<string>> cachedAbspathSets)
        {
            var resultSet = new HashSet<string>();
            // first, check if any of the objects are already in the cache
            var toBeDetermined = new List<int>();
            foreach (var pathId in myPathIds)
            {
                if (cachedAbspathSets.ContainsKey(pathId))
                {
                    // Ids already in the cache are copied into myAbspathSet, so the caller's merge
                    // back into the cache keeps them.
                    myAbspathSet[pathId] = cachedAbspathSets[pathId];
                    resultSet.UnionWith(myAbspathSet[pathId]);
                }
                else
                {
                    toBeDetermined.Add(pathId);
                }
            }
            if (toBeDetermined.Count > 0)
            {
                // Plain SQL returning one row per relation whose target is in the list: the source
                // id, the source's abspath and the target id.
                string selectString = @"SELECT o.objectid AS Objectid, o.abspath AS Abspath, oRel.relatedobject as Relatedobject
                from dwadmin.objects o 
                inner join dwadmin.objectrelations oRel on o.objectid = oRel.sourceobject 
                where oRel.relatedobject in (:idSearchList)";
                IQuery query = session.CreateSQLQuery(selectString).SetParameterList("idSearchList", toBeDetermined);
                var queryResults = query.List();
                foreach (var obj in queryResults)
                {
                    var oArr = obj as object[];
                    var objId = Convert.ToInt32(oArr[0]);
                    var pathString = $"{oArr[1] as string}{objId}.".Replace("..", ".");
                    var relatedObj = Convert.ToInt32(oArr[2]);
                    if (!string.IsNullOrEmpty(pathString) && !pathString.Equals("."))
                    {
                        resultSet.Add(pathString);
                        if (myAbspathSet.ContainsKey(relatedObj))
                        {
                            myAbspathSet[relatedObj].Add(pathString);
                        }
                        else
                        {
                            myAbspathSet[relatedObj] = new HashSet<string> { pathString };
                        }
                        var subPathIds = clsHelper.GetListFromCommaSeparatedStringOfNumbers(pathString).ToList();
                        var alreadyParsed = false;
                        foreach (int subPathId in subPathIds)
                        {
                            if (myAbspathSet.ContainsKey(subPathId))
                                alreadyParsed = true;
                        }
                        if (!alreadyParsed)
                        {
                            var subPaths = AddLinksToAbspathSet(session, subPathIds, myAbspathSet, cachedAbspathSets);
                            resultSet.UnionWith(subPaths);
                            myAbspathSet[relatedObj].UnionWith(subPaths);
                        }
                    }
                }
            }
            return resultSet;
        }

        /// <summary>
        /// Reads the list of document type ids from the configuration cache region. On a miss it
        /// loads the object types with identifier "D", maps them to ids with AutoMapper, and stores
        /// the list in the cache.
        /// </summary>
        private List<int> GetDocumentTypeIdList()
        {
            var docTypeIds = CacheHelper.Get<List<int>>("CACHEITEM_OBJECTTYPEDOCTYPELIST", "CACHEREGION_CONFIGURATION");
            if (docTypeIds == null)
            {
                UnitOfWorkHelpers.Run(new UnitOfWork(null), session =>
                {
                    BusinessConnector connector = new BusinessConnector(session);
                    docTypeIds = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(connector.ObjectTypes.GetObjectTypesByTypeIdentifier(new[] { "D" }));
                }, IsolationLevel.ReadUncommitted);
                CacheHelper.Set("CACHEITEM_OBJECTTYPEDOCTYPELIST", docTypeIds, ConstValues.ConfigurationCacheItemPolicy, "CACHEREGION_CONFIGURATION");
            }
            return docTypeIds;
        }

        /// <summary>
        /// Returns the number of write locks currently held by any class.
        /// </summary>
        internal static int GetObjectWriteLockCount()
        {
            return ObjectWriteLockDictionary.Count;
        }

        /// <summary>
        /// Blocks until the lock for objectId can be added, retrying every 200 ms; id 0 is ignored.
        /// A holder older than two minutes is removed with a warning. For example, a lock that is
        /// already 90 s old when the call starts is cleared on the first check after it passes two
        /// minutes, about 30 s later.
        /// </summary>
        internal static void AddWriteLock(object sender, int objectId)
        {
            if(objectId == 0)
                return;
            var newLockElement = new ObjectWriteLockElement
            {
                ObjectId = objectId,
                DateAdded = DateTime.Now,
                SourceClass = sender.GetType().Name
            };
            while (!ObjectWriteLockDictionary.TryAdd(objectId, newLockElement))
            {
                Thread.Sleep(200);
                ObjectWriteLockElement staleElement = null;
                if (ObjectWriteLockDictionary.TryGetValue(objectId, out staleElement))
                {
                    if (staleElement.DateAdded.AddMinutes(2) < DateTime.Now)
                    {
                        // TryRemove can fail if the holder released the lock in the meantime; the
                        // loop then simply retries TryAdd.
                        if (ObjectWriteLockDictionary.TryRemove(objectId, out staleElement))
                        {
                            _log.WarnFormat("Removed stale write lock from object id {0}, added {1}, source {2}", objectId, staleElement.DateAdded, staleElement.SourceClass);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the lock whoever added it. Id 0, or an id that holds no lock, leaves the
        /// dictionary unchanged.
        /// </summary>
        internal static void RemoveWriteLock(int objectId)
        {
            if (objectId == 0)
                return;
            ObjectWriteLockElement removedElement;
            ObjectWriteLockDictionary.TryRemove(objectId, out removedElement);
        }

        /// <summary>
        /// Static so that the static TriggerObjectBackgroundTask can reach it. It stays null until
        /// Initialize runs.
        /// </summary>
        private static BackgroundTaskTimer _timer = null;

    }
}
