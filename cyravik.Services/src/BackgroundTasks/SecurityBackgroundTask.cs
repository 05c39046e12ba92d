/*
 * Keeps per-object access-control rows in step with the configured access rules, driven by a
 * one-minute timer. Each tick reads up to 500 maintenance rows with Updateabspath 2, lowest Lvl
 * first, and takes a write lock per object through AccessRuleUpdateBackgroundTask. It hands the
 * locked objects to UpdateSecurityForObjects, which evaluates the cached rule set against them,
 * reuses, updates, inserts or deletes Aclsecurity rows, clears the maintenance flag and queues
 * index work. Locks are released in a finally block, after which the returned ids are activated in
 * the index queue. The timer is static and shared by all instances, so TriggerSecurityJob can pull
 * the next run forward from anywhere.
 */
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Constraints;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using NHibernate.Type;
using cyravik.Services.Helper;
using cyravik.Services.Security;

namespace cyravik.Services.BackgroundTasks
{
    public class SecurityBackgroundTask : IServerBackgroundTask
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// Static so that TriggerSecurityJob can reach it; it stays null until Initialize runs,
        /// which the null-conditional call in TriggerSecurityJob tolerates.
        /// </summary>
        private static BackgroundTaskTimer _timer = null;

        /// <summary>
        /// Set at the start of every tick and exposed through LastRuntime; before the first tick it
        /// holds the construction time.
        /// </summary>
        private DateTime _lastRuntime = DateTime.Now;
        /// <summary>
        /// One unit of work shared by every database step of this instance, including the duplicate
        /// helper it creates.
        /// </summary>
        private UnitOfWork _uow = new UnitOfWork();

        /// <summary>
        /// Asks the shared timer to run early; does nothing if Initialize has not yet created the
        /// timer.
        /// </summary>
        public static void TriggerSecurityJob()
        {
            // reset timer
            _timer?.TriggerNextRuntime();
        }

        /// <summary>
        /// True, so the host calls RunTaskInNewThread, which only starts the timer; the real work
        /// happens in timer callbacks, not in RunTask.
        /// </summary>
        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "SecurityBackgroundTask"; }
        }

        /// <summary>
        /// Creates the timer with a 60000 ms interval and wires the tick handler without starting
        /// it; RunTaskInNewThread starts it, so Initialize must run first or that call finds a null
        /// timer.
        /// </summary>
        public void Initialize()
        {
            int interval = 60000;

            // start timer
            _timer = new BackgroundTaskTimer(interval);
            _timer.ElapsedAction += _timer_ElapsedAction;
        }

        private void _timer_ElapsedAction(object sender, ElapsedEventArgs e)
        {
            _lastRuntime = DateTime.Now;
            List<int> processedObjects = null;

            // Also the threshold for rescheduling, because a full batch suggests more flagged rows
            // are waiting.
            int batchSize = 500;
            IList<ObjectsMaintenance> workList = null;
            // Read uncommitted, so flags written by transactions still in progress can be picked
            // up; ordering by Lvl handles lower levels first within the batch.
            UnitOfWorkHelpers.Run(_uow, session =>
            {
                workList = session.CreateCriteria<ObjectsMaintenance>()
                    .Add(Restrictions.Eq("Updateabspath", 2)).AddOrder(Order.Asc("Lvl"))
                    .SetMaxResults(batchSize)
                    .List<ObjectsMaintenance>();
            }, IsolationLevel.ReadUncommitted);

            if (workList != null && workList.Count > 0)
            {
                // A batch of exactly 500 may have left rows behind, so the next run is pulled
                // forward instead of waiting a full minute; a batch of 499 waits for the normal
                // interval.
                if (workList.Count == batchSize)
                    _timer.TriggerNextRuntime();
                //ensure items are not to be processed anyway
                for (int i = workList.Count - 1; i >= 0; i--)
                {
                    // Walking backwards keeps indices valid while RemoveAt drops objects whose
                    // lock could not be taken; those stay flagged in the database and return in a
                    // later tick.
                    var om = workList[i];
                    if (!AccessRuleUpdateBackgroundTask.AddWAclSecurityWriteLock(this, om.Objectid, false))
                        workList.RemoveAt(i);
                }

                // Only objects that got a lock reach here, and the finally releases exactly those,
                // even when the update throws.
                try
                {
                    processedObjects = UpdateSecurityForObjects(workList);
                }
                finally
                {
                    for (int i = 0; i < workList.Count; i++)
                    {
                        AccessRuleUpdateBackgroundTask.RemoveAclSecurityWriteLock(workList[i].Objectid);
                    }
                }
            }

            // Null when no object survived lock filtering; otherwise holds every locked id,
            // including objects whose hierarchic rules were postponed.
            if (processedObjects != null)
            {
                foreach (var i in processedObjects)
                {
                    IndexDataCollectorBackgroundTask.ActivateIndexWorkerQueueCommand(i);
                }
            }
        }

        /// <summary>
        /// The timer callback does the work, so the synchronous entry point has nothing to report.
        /// </summary>
        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }

        public void RunTaskInNewThread()
        {
            _timer.Start();
        }

        /// <summary>
        /// Works one object type at a time, each in its own session: it loads existing rule-based
        /// ACL rows, cleans up duplicates the helper confirms, evaluates each rule's stored
        /// criteria against the batch, then reuses, updates or creates rows for matches and deletes
        /// whatever was not matched. Returns the ids of the whole input list, or null for an empty
        /// list.
        /// </summary>
        private List<int> UpdateSecurityForObjects(IList<ObjectsMaintenance> list)
        {
            System.Diagnostics.Stopwatch _clock = new System.Diagnostics.Stopwatch();
            _clock.Start();

            #region "Get Rule Set"
            List<RuleAccessRightConstraint> ruleSet = null;
            // Taken from the cache when present, so rule edits only take effect here after that
            // cache entry is gone.
            UnitOfWorkHelpers.Run(_uow, session => { ruleSet = GetCompleteRuleSet(session); }, IsolationLevel.ReadUncommitted);
            #endregion

            List<int> processedObjects;

            if (list.Count == 0)
                processedObjects = null;
            else
            {
                // Starts at the batch size and drops by one for each postponed object, so the
                // debug log reports what was actually handled.
                int itemsProcessedCount = list.Count;
                try
                {
                    // Rules are keyed by object type, so grouping lets each group run only the
                    // rules that target its type.
                    var groupedList = list.GroupBy(o => o.Objecttype);
                    foreach (var l in groupedList)
                    {
                        var ot = Convert.ToInt32(l.Key);
                        var subList = l.ToList();

                        // These ids feed the IN parameters below; ids removed from this list later
                        // are the postponed objects.
                        var objIdList = StaticObjects.AutoMapperInstance.Map<List<ObjectsMaintenance>, List<int>>(subList);
                        IList<Aclsecurity> oldAclEntries = new List<Aclsecurity>();
                        List<Aclsecurity> newAclEntries = new List<Aclsecurity>();

                        // Loads one row per object and rule pair, the one with the lowest
                        // securityid, among rows with sectype 1; every row still in oldAclEntries
                        // after matching is treated as stale and deleted.
                        UnitOfWorkHelpers.Run(_uow, session =>
                        {
                            // Get list of rule ids for object ids to identify old AclSecurity entries
                            var sqlQuery = session.CreateSQLQuery(@"SELECT {acl.*} FROM dwadmin.aclsecurity {acl}
                            WHERE acl.securityid IN (
                                SELECT MIN(a.securityid) FROM dwadmin.aclsecurity a
                                WHERE a.sectype=1 AND a.secobject IN (:objIdList)
                                GROUP BY a.secobject,a.secrule
                            )");
                            sqlQuery.AddEntity("acl", typeof(Aclsecurity));
                            sqlQuery.SetParameterList("objIdList", objIdList);
                            oldAclEntries = sqlQuery.List<Aclsecurity>();
                        }, IsolationLevel.ReadUncommitted);

                        // handle duplicates 
                        foreach (var tempAcl in oldAclEntries)
                        {
                            // Only rules already recorded as having duplicate rows get a health
                            // check, and any confirmed duplicate is cleaned up before matching
                            // starts.
                            if(AclSecurityDuplicateHelper.RulesIdentifiedWithExistingDuplicateAcls.ContainsKey(tempAcl.Secrule))
                            {
                                // suggested duplicate (rule applies to multiple objects) - check if duplicates are actually there and clean-up as necesaary
                                AclSecurityDuplicateHelper helper = new AclSecurityDuplicateHelper(_uow);
                                var dupRow = helper.PerformHealthCheckForSingleAclsecurityObject(tempAcl);
                                if (dupRow != null)
                                {
                                    helper.CleanUpDuplicateAclsForObjectAndRule(_uow, dupRow);
                                }
                            }
                        }

                        UnitOfWorkHelpers.Run(_uow, session =>
                        {
                            // Only rule entries for this group's object type; an E rule
                            // contributes one entry per lookup object type.
                            var rList = ruleSet.Where(rule => rule.ObjectTypeId == ot);
                            var rules = rList.ToList();

                            foreach (var rarc in rules)
                            {
                                // Rebuilds the rule's stored criteria on this session and narrows
                                // it to the batch's ids with a 240 second timeout; every object
                                // returned matches the rule's base criteria.
                                var crit = rarc.SerializedRuleCriteria.DeserializeDetachedCriteria();
                                var criteria = crit.GetExecutableCriteria(session).Add(Restrictions.In("obj.Objectid", objIdList)).SetTimeout(240);
                                var preResult = criteria.List<Objects>();
                                foreach (Objects obj in preResult)
                                {
                                    // Rules other than E keep this true, so each object their
                                    // criteria return gets a row.
                                    var satisfied = true;
                                    if (rarc.Constr.Constrainttype.Equals("E", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // Otpath and Abspath are read as parallel lists: the
                                        // position of a type in Otpath is used to slice Abspath.
                                        var tempObjTypeList = clsHelper.GetListFromCommaSeparatedStringOfNumbers(obj.Otpath).ToList();
                                        var tempObjIdList = clsHelper.GetListFromCommaSeparatedStringOfNumbers(obj.Abspath).ToList();
                                        if (rarc.Constr.IsHierarchic)
                                        {
                                            var objectIdsInHierarchy = new List<int>();
                                            if (rarc.Constr.Objecttype == 0)
                                            {   // check against all objects in the hierarchy
                                                objectIdsInHierarchy.AddRange(tempObjIdList);
                                            }
                                            else
                                            {
                                                // Example: Otpath 3,7,9 and Abspath 10,20,30 with
                                                // constraint type 7 give foundIndex 1 and ids 20,30,
                                                // the matching entry and everything after it; a type
                                                // not found leaves the list empty and skips the
                                                // checks below.
                                                satisfied = obj.Objecttype == rarc.Constr.Objecttype || tempObjTypeList.Contains(rarc.Constr.Objecttype);
                                                int foundIndex = tempObjTypeList.IndexOf(rarc.Constr.Objecttype);
                                                if (foundIndex >= 0)
                                                    objectIdsInHierarchy.AddRange(tempObjIdList.GetRange(foundIndex, tempObjIdList.Count - foundIndex));
                                            }

                                            // A hierarchic rule holds only if the selected ids
                                            // have no pending path work and each already carries
                                            // this rule's row.
                                            if (satisfied && objectIdsInHierarchy.Count > 0)
                                            {
                                                var hierarchyWorkQuery = session.CreateQuery(@"SELECT COUNT(*) FROM Objects o WHERE o.Objectid IN (:objectIdsInHierarchy) AND o.Updateabspath<>0").SetParameterList("objectIdsInHierarchy", objectIdsInHierarchy);
                                                var resultHiWork = hierarchyWorkQuery.UniqueResult<long>();
                                                // Pending work means those rows may still change, so
                                                // the object is taken out of objIdList, its old rows
                                                // are kept out of the delete list, and continue
                                                // skips creating a row; its maintenance flag is not
                                                // cleared, so a later batch retries it.
                                                if (resultHiWork > 0)
                                                {
                                                    _log.DebugFormat("Delaying calculation of hierarchic rule for object ID {0} until next iteration", obj.Objectid);
                                                    objIdList.Remove(obj.Objectid);
                                                    foreach (var keptAcl in oldAclEntries.Where(a => a.Secobject == obj.Objectid).ToList())
                                                        oldAclEntries.Remove(keptAcl);
                                                    itemsProcessedCount--;
                                                    continue;
                                                }

                                                // Counts this rule's rows among the selected ids;
                                                // satisfied only when the count equals the number of
                                                // ids, so 2 of 2 passes while 1 of 2 leaves the
                                                // object without a row for this rule and lets its
                                                // old row be deleted.
                                                var hiQueryT = session.CreateQuery(@"SELECT COUNT(*) FROM Aclsecurity a WHERE a.Secrule=:ruleId AND a.Secobject IN (:objectIdsInHierarchy) AND a.Sectype=1").SetInt32("ruleId", rarc.Constr.Constrid).SetParameterList("objectIdsInHierarchy", objectIdsInHierarchy);
                                                int hiResultT = Convert.ToInt32(hiQueryT.UniqueResult());
                                                satisfied = hiResultT == objectIdsInHierarchy.Count;
                                            }

                                        }
                                        else if (rarc.Constr.Objecttype > 0)
                                        {
                                            satisfied = obj.Objecttype == rarc.Constr.Objecttype || tempObjTypeList.Contains(rarc.Constr.Objecttype);
                                        }
                                    }
                                    // Prevents a second row for the same object and rule when
                                    // another entry of the same rule returns this object again.
                                    var tempAcl = newAclEntries.Where(a => a.Secobject == obj.Objectid && a.Sectype == 1 && a.Secrule == rarc.Constr.Constrid).FirstOrDefault();
                                    if (satisfied && tempAcl == null)
                                    {
                                        // Take(2) is enough to tell a single old row from more
                                        // than one without counting them all.
                                        IEnumerable<Aclsecurity> tempAclList = oldAclEntries.Where(a => a.Secobject == obj.Objectid && a.Sectype == 1 && a.Secrule == rarc.Constr.Constrid).Take(2);
                                        var oldAclCount = tempAclList.Count();
                                        if (oldAclCount > 0)
                                            tempAcl = tempAclList.First();

                                        var foundDuplicateOldAclWarning = oldAclCount == 2;

                                        if (tempAcl != null)
                                        {
                                            // Removing the reused row from oldAclEntries is what
                                            // spares it from the stale-row delete below.
                                            oldAclEntries.Remove(tempAcl);
                                            if(foundDuplicateOldAclWarning)
                                            {
                                                _log.WarnFormat("Duplicate AclSecurity rows found for access rule ID {0} and object ID {1}", tempAcl.Secrule, tempAcl.Secobject);
                                            }

                                            // Only a changed token causes a write, so unchanged
                                            // rows are left untouched.
                                            if (!(tempAcl.Sectoken == rarc.Constr.Sectoken))
                                            {
                                                tempAcl.Dateedited = DateTime.Now;
                                                tempAcl.Useredited = 2;
                                                tempAcl.Editedusername = "SYSTEM";
                                                tempAcl.Sectoken = rarc.Constr.Sectoken;
                                                session.Update(tempAcl);
                                            }
                                        }
                                    }
                                    // Reached when no existing row was reused: a new reader row
                                    // for this rule is saved and remembered for the guard above.
                                    if (satisfied && tempAcl == null)
                                    {
                                        var am = new Aclsecurity
                                        {
                                            Createdusername = "SYSTEM",
                                            Usercreated = 2,
                                            Datecreated = DateTime.Now,
                                            Secobject = obj.Objectid,
                                            Secright = (int)SecurityAccessRight.Reader,
                                            Sectype = 1,
                                            Validfrom = DateTime.Now,
                                            Validto = new DateTime(2099, 12, 31),
                                            Secrule = rarc.Constr.Constrid,
                                            Sectoken = rarc.Constr.Sectoken
                                        };
                                        session.Save(am);
                                        newAclEntries.Add(am);
                                    }
                                }
                            }

                            // Whatever was not matched by a satisfied rule is stale; entries
                            // for objects postponed above are kept. Deletes run in chunks of 500
                            // ids to keep the IN list bounded.
                            var kickalist = StaticObjects.AutoMapperInstance.Map<IList<Aclsecurity>, List<int>>(oldAclEntries);
                            if (kickalist.Count > 0)
                            {
                                var chunks = kickalist.Chunk(500);
                                foreach (var tbd in chunks)
                                {
                                    session.CreateQuery(@"DELETE FROM Aclsecurity a WHERE a.Securityid IN (:idList)")
                                        .SetParameterList("idList", tbd.ToList()).ExecuteUpdate();
                                }
                            }

                            // Empty when every object in the group was postponed, and the IN
                            // queries are then skipped.
                            if (objIdList.Count > 0)
                            {
                                // Clears the flag only where it still equals the
                                // security-maintenance command, so a row flagged with another
                                // command keeps its flag.
                                var updateAllQuery = session.CreateQuery(@"UPDATE ObjectsMaintenanceParent omp SET Updateabspath=0 WHERE Objectid IN (:objIdList) AND Updateabspath=:abspathCommand")
                                .SetParameterList("objIdList", objIdList)
                                .SetInt32("abspathCommand", (int)cyravik.Contract.Common.dvUpdateAbspathCommand.SecurityMaintenance);

                                updateAllQuery.ExecuteUpdate();

                                foreach (var id in objIdList)
                                {
                                    // evict to ensure that other background tasks still performing tasks will work with the newest version
                                    StaticObjects.GlobalThreadBoundDatabaseSessionFactory.Evict(typeof(Objects), id);
                                    // trigger indexing for all updated objects
                                    IndexDataCollectorBackgroundTask.WriteNewIndexWorkerQueueCommand(new IndexDataCollectorBackgroundTask.IndexWorkerQueueCommand()
                                    {
                                        Idxobject = id,
                                        Taskpending = "IND"
                                    });
                                }

                                // Removes the temporary new-object rows for these objects now that
                                // their rule-based rows are in place.
                                updateAllQuery = session.CreateQuery(@"DELETE FROM Aclsecurity a WHERE a.Secobject IN (:objIdList) AND a.Sectype=:tempSecType")
                                    .SetParameterList("objIdList", objIdList)
                                    .SetInt32("tempSecType", (int)cyravik.Contract.Common.dvSecurityType.NewObjectTemporary);
                                updateAllQuery.ExecuteUpdate();
                            }


                        }, IsolationLevel.ReadUncommitted);

                    }

                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed: a failing group stops the groups after it
                    // in this batch, yet the ids are still returned and the caller still releases
                    // their locks.
                    _log.Error("SecurityMaintainer: Error running task.", ex);
                }

                _log.DebugFormat("SecurityMaintainer: Processed {0} objects in {1} ms", itemsProcessedCount, _clock.ElapsedMilliseconds);
                _clock.Stop();

                // Maps the whole input list, so postponed objects are returned as well.
                processedObjects = StaticObjects.AutoMapperInstance.Map<IList<ObjectsMaintenance>, List<int>>(list);
            }
            return processedObjects;
        }

        /// <summary>
        /// Loads rules of types r, e or h in either case whose status is not Error, parses them
        /// into serialized criteria and caches the result; the IsNull branch is needed because a
        /// not-equal test in SQL never matches a null status.
        /// </summary>
        private List<RuleAccessRightConstraint> GetCompleteRuleSet(ISession session)
        {
            var ruleSet = CacheHelper.Get<List<RuleAccessRightConstraint>>("CACHEITEM_COMPLETERULESET", "CACHEREGION_SECURITY");
            if (ruleSet == null)
            {
                var completeListCriteria = session.CreateCriteria<Constr>();
                completeListCriteria.Add(Restrictions.In(Projections.Property("Constrainttype"), new[] { "r", "R", "e", "E", "h", "H" }));
                completeListCriteria.Add(Restrictions.Disjunction().Add(Restrictions.Not(Restrictions.Eq("Constrstatus", (int)cyravik.Contract.Common.dvConstraintStatus.Error))).Add(Restrictions.IsNull("Constrstatus")));
                var completeRuleList = completeListCriteria.List<Constr>();
                ruleSet = GetRuleSetForSpecificRules(session, completeRuleList, true);
                CacheHelper.Set("CACHEITEM_COMPLETERULESET", ruleSet, ConstValues.SecurityCacheItemPolicy, "CACHEREGION_SECURITY");
            }

            return ruleSet;
        }


        /// <summary>
        /// Turns rules into evaluable entries: R and H give one entry each, E gives one per
        /// Constrlookup row carrying that row's object type, hash-user rules are skipped, and any
        /// other type yields nothing. Each criteria is narrowed to the rule's system reference,
        /// objects not flagged deleted and the entry's object type, then serialized; with
        /// parseAccessRules false the serialized criteria stay null.
        /// </summary>
        internal static List<RuleAccessRightConstraint> GetRuleSetForSpecificRules(ISession session, IList<Constr> ruleList, bool parseAccessRules)
        {
            var ruleSet = new List<RuleAccessRightConstraint>();
            var ruleReader = new BackendConstraintReader(session);
            var extendedRuleReader = new BackendExtendedConstraintReader(session);
            var hashUserRuleHelper = new HashUserRuleHelper(session);
            foreach (var rule in ruleList)
            {
                if(hashUserRuleHelper.IsHashUserRule(rule))
                {
                    // skip rule
                    continue;
                }
                switch (rule.Constrainttype.ToUpper())
                {
                    case "R":
                    case "H":
                        try
                        {
                            var criteria = parseAccessRules ? ruleReader.GetConstraintRules(rule) : null;

                            byte[] serializedRuleCriteria = null;
                            if (criteria != null)
                            {
                                criteria.Add(Restrictions.Conjunction().Add(Restrictions.Eq("obj.Systemreference", rule.Systemreference))
                                    .Add(Restrictions.Le("obj.Deleteflag", (int)cyravik.Services.Common.dvDeleteFlag.NOTDELETED))
                                    .Add(Restrictions.Eq("obj.Objecttype", rule.Objecttype)));
                                serializedRuleCriteria = criteria.SerializeDetachedCriteria();
                            }

                            var tempConstrAAR = new RuleAccessRightConstraint()
                            {
                                AccessRight = (int)SecurityAccessRight.Reader,
                                ObjectTypeId = rule.Objecttype,
                                SerializedRuleCriteria = serializedRuleCriteria,
                                Constr = StaticObjects.AutoMapperInstance.Map<Constr, Contract.Dto.dtoConstr>(rule)
                            };
                            ruleSet.Add(tempConstrAAR);
                        }
                        catch (Exception ex)
                        {
                            // A rule that fails to parse is marked Error through the session, and
                            // because GetCompleteRuleSet filters Error rules, later cache builds
                            // leave it out.
                            _log.ErrorFormat("Error while parsing access rule ID {0}. Details: {1}", rule.Constrid, ex.Message);
                            rule.Constrstatus = (int)cyravik.Contract.Common.dvConstraintStatus.Error;
                            session.Update(rule);
                        }
                        break;
                    case "E":
                        try
                        {
                            // An exception partway through keeps the entries already added for
                            // earlier lookup rows in the result.
                            foreach (var ctr in rule.Constrlookup)
                            {
                                var criteria = parseAccessRules ? extendedRuleReader.GetExtendedConstraintRules(ctr.Objecttype, rule) : null;

                                byte[] serializedRuleCriteria = null;
                                if (criteria != null)
                                {
                                    criteria.Add(Restrictions.Conjunction().Add(Restrictions.Eq("obj.Systemreference", rule.Systemreference))
                                        .Add(Restrictions.Le("obj.Deleteflag", (int)cyravik.Services.Common.dvDeleteFlag.NOTDELETED))
                                        .Add(Restrictions.Eq("obj.Objecttype", ctr.Objecttype)));
                                    serializedRuleCriteria = criteria.SerializeDetachedCriteria();
                                }

                                var tempConstrAAR = new RuleAccessRightConstraint()
                                {
                                    AccessRight = (int)SecurityAccessRight.Reader,
                                    ObjectTypeId = ctr.Objecttype,
                                    SerializedRuleCriteria = serializedRuleCriteria,
                                    Constr = StaticObjects.AutoMapperInstance.Map<Constr, Contract.Dto.dtoConstr>(rule)
                                };
                                ruleSet.Add(tempConstrAAR);
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("Error while parsing extended rule ID {0}. Details: {1}", rule.Constrid, ex.Message);
                            rule.Constrstatus = (int)cyravik.Contract.Common.dvConstraintStatus.Error;
                            session.Update(rule);
                        }
                        break;
                }
            }
            return ruleSet;
        }

        /// <summary>
        /// Stops the shared static timer, which affects every instance.
        /// </summary>
        public void Cleanup()
        {
            if (_timer != null && _timer.Enabled)
            {
                _timer.Stop();
            }
        }

        public DateTime LastRuntime => _lastRuntime;
    }
}
