/*
 * Polls the Constr table in a loop on its own thread and applies pending access rule changes to
 * Aclsecurity rows, returning how many rules it found so the loop can choose a short or long wait.
 * Each pass may first run a duplicate health check, then reads rules in statuses 1, 11, 2, 12 and
 * 13, moves them to working statuses and splits them into #USER rules and normal rule entries.
 * #USER rules lose their old Aclsecurity rows and are materialized. Normal entries are applied in
 * 250-row batches by ProcessRuleUpdate or removed by ProcessRuleDeletion, both of which queue and
 * then activate index worker commands for the objects they touch. E rules then lose rows for
 * object types no longer assigned, and base rules collected along the way are checked for reset at
 * the end; a static per-object write lock table is kept alongside.
 */
using AutoMapper.Execution;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Constraints;
using cyravik.Services.Helper;
using cyravik.Services.Security;
using log4net;
using NHibernate;
using NHibernate.Cache;
using NHibernate.Criterion;
using ServiceStack;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Constr = cyravik.Data.Dal.Constr;
using Task = System.Threading.Tasks.Task;

namespace cyravik.Services.BackgroundTasks
{
    public class AccessRuleUpdateBackgroundTask : IServerBackgroundTask
    {
        /// <summary>
        /// Set at construction and again at the start of every pass, before the rule check runs, so
        /// it shows when the latest pass began rather than when it finished.
        /// </summary>
        private DateTime _lastRuntime = DateTime.Now;

        private static ILog _log = LogManager.GetLogger("cyravik.Server");

        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "AccessRuleUpdateBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// The work is done in RunTaskInNewThread, since RunInSeparateThread is true; this method
        /// does nothing and reports None.
        /// </summary>
        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }

        /// <summary>
        /// Set by Cleanup and read only at the top of the loop, so a stop request takes effect
        /// after the current pass and its sleep, up to 60 seconds later.
        /// </summary>
        private bool _stopMe = false;

        public void RunTaskInNewThread()
        {
            // checks at long intervals when there are no rules being updated,
            // checks at short intervals while rules are being updated

            int timeout = 60000; //milliseconds;
            int shortTimeout = 5000; //milliseconds; //fixed default short wait time of 5 seconds between rules being updated

            // Each pass checks once and then sleeps; the loop exits only when Cleanup has set
            // _stopMe.
            while (!_stopMe)
            {
                // number of rules found for processing in the last run
                int batchCount = 0;

                // If a pass throws, batchCount stays 0, so the catch sleeps the long timeout and
                // the finally sleeps it again: the next pass then starts about 120 seconds later
                // instead of 60.
                try
                {
                    _lastRuntime = DateTime.Now;
                    batchCount = CheckForRuleUpdates();
                }
                catch (Exception ex)
                {
                    _log.Error(@"General error while processing AccessRuleUpdateBackgroundTask", ex);
                    Thread.Sleep(timeout);
                }
                finally
                {
                    // Any rule found in the last pass brings the next pass after 5 seconds; a pass
                    // that found none waits 60 seconds.
                    if (batchCount > 0)
                    {
                        Thread.Sleep(shortTimeout);
                    }
                    else
                    {
                        Thread.Sleep(timeout);
                    }
                }
            }
        }

        /// <summary>
        /// Only requests the stop; it does not wait for the loop thread to end.
        /// </summary>
        public void Cleanup()
        {
            _stopMe = true;
        }

        public DateTime LastRuntime { get { return _lastRuntime; } }

        // returns the number of rules found for processing
        private int CheckForRuleUpdates()
        {
            // One UnitOfWork serves every Run call in this method, while ProcessRuleUpdate and
            // ProcessRuleDeletion each create their own.
            UnitOfWork unitOfWork = new UnitOfWork();
            AclSecurityDuplicateHelper aclDupHelper = new AclSecurityDuplicateHelper(unitOfWork);
            // The health check returns affected rule ids; the fix runs on a separate task that
            // this method does not wait for, using its own UnitOfWork but the same helper
            // instance, so it can still be running while the rule scan below proceeds.
            if (aclDupHelper.IsItTimeForHealthCheck())
            {
                IList<int> affectedRules = aclDupHelper.PerformHealthCheck();
                if (aclDupHelper.DoWeRunHealthFix() && affectedRules != null && affectedRules.Count > 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        UnitOfWork uow = new UnitOfWork();
                        foreach (int ruleId in affectedRules)
                        {
                            aclDupHelper.PerformHealthFix(uow, ruleId);
                        }
                    });
                }
            }

            // Counts every selected rule, including ones that end up in neither processing list or
            // that fail.
            int batchCount = 0;
            IList<Constr> rulesUpdated = null;

            List<RuleAccessRightConstraint> normalRulesToProcess = new List<RuleAccessRightConstraint>();
            List<RuleAccessRightConstraint> hashUserRulesToProcess = new List<RuleAccessRightConstraint>();

            //Get and update rule list in temp list valiable
            UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
            {
                HashUserRuleHelper hashUserHelper = new HashUserRuleHelper(session);
                BackendConstraintReader constraintReader = new BackendConstraintReader(session);

                // Statuses 11 and 12 are what 1 and 2 are rewritten to below and are selected too,
                // so a rule left in a working status after an interrupted pass is picked up again
                // on the next one.
                NHibernate.ICriteria critRulesUpdated = session.CreateCriteria<Constr>()
                    .Add(Restrictions.In("Constrstatus", new List<int> { 1, 11, 2, 12, 13 }));
                 
                rulesUpdated = critRulesUpdated.List<Constr>();

                //return the count of rule to check in RunTaskInNewThread
                batchCount = rulesUpdated.Count;

                foreach (Constr rule in rulesUpdated)
                {
                    try
                    {
                        // For a rule the helper reports as a #USER rule, statuses 1 and 11 become
                        // 13 and any other selected status is kept; the entry carries no
                        // serialized criteria because the #USER path below only deletes and
                        // materializes and never reads them.
                        if (hashUserHelper.IsHashUserRule(rule))
                        {
                            // to be processed later / seperated ...

                            if (rule.Constrstatus == 1 || rule.Constrstatus == 11)
                            {
                                rule.Constrstatus = 13;
                            }

                            RuleAccessRightConstraint rarc = new RuleAccessRightConstraint()
                            {
                                Constr = StaticObjects.AutoMapperInstance.Map<Constr, dtoConstr>(rule),
                                ObjectTypeId = rule.Objecttype,
                                SerializedRuleCriteria = null,
                                IsProcessed = false
                            };

                            hashUserRulesToProcess.Add(rarc);
                        }
                        else
                        {
                            // Status 1 or 11 becomes 11 and yields update entries, 2 or 12 becomes
                            // 12 and yields deletion entries; a non-#USER rule in status 13
                            // matches neither branch and is only saved back unchanged.
                            List<RuleAccessRightConstraint> resultRuleAccessRights = null;

                            if (rule.Constrstatus == 1 || rule.Constrstatus == 11)
                            {
                                rule.Constrstatus = 11;
                                resultRuleAccessRights = SecurityBackgroundTask.GetRuleSetForSpecificRules(session, new List<Constr> { rule }, parseAccessRules: true);
                            }
                            else if (rule.Constrstatus == 2 || rule.Constrstatus == 12)
                            {
                                rule.Constrstatus = 12;
                                resultRuleAccessRights = SecurityBackgroundTask.GetRuleSetForSpecificRules(session, new List<Constr> { rule }, parseAccessRules: false);
                            }

                            if (resultRuleAccessRights != null) normalRulesToProcess.AddRange(resultRuleAccessRights);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A rule that fails here is marked 99 and is still saved by the Update
                        // below, so it leaves the selected statuses and is not retried on the next
                        // pass.
                        _log.Error($@"Error while maintaining access rule {rule.Constraintname} (ID: {rule.Constrid})", ex);
                        rule.Constrstatus = 99;
                    }

                    session.Update(rule);
                }
            }, IsolationLevel.ReadUncommitted);

            // Ids of rules whose base rule state is checked at the end; the same id can be added
            // more than once and is then checked once per occurrence.
            List<int> baseConstraintsToCheckForReset = new List<int>();

            // process #USER rules ...
            foreach (var rarc in hashUserRulesToProcess)
            {
                // Each #USER rule gets its own Run call: its existing Aclsecurity rows are removed
                // first (ProcessRuleDeletion works in its own UnitOfWork), then the rule is
                // reloaded in this session and materialized, and on success the rule's own id is
                // queued for the base rule check.
                UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
                {
                    // delete old acl rules --> of #user rule...
                    ProcessRuleDeletion(rarc);
                    Constr rule = session.Get<Constr>(rarc.Constr.Constrid);

                    try
                    {
                        HashUserRuleHelper hashUserHelper = new HashUserRuleHelper(session);

                        // materialize hashuser policy into real #access rules...
                        hashUserHelper.MaterializeHashUserRule(rule);

                        baseConstraintsToCheckForReset.Add(rarc.Constr.Constrid);
                    }
                    catch (Exception ex)
                    {
                        // Reaching this catch means ProcessRuleDeletion already finished, so the
                        // rule is set to 99 with its old Aclsecurity rows gone.
                        _log.Error($@"Error while maintaining #USER rule {rule.Constraintname} (ID: {rule.Constrid})", ex);
                        rule.Constrstatus = 99;
                        session.Update(rule);
                    }
                }, IsolationLevel.ReadUncommitted);
            }

            // Entries run in list order and several can belong to the same rule; the first Run for
            // each entry sets every rule whose Baseconstr is this rule to status 2, so those rules
            // are selected for deletion on a later pass, and marks the entry processed.
            foreach (var rarc in normalRulesToProcess)
            {
                UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
                {
                    IQuery q = session.CreateQuery("UPDATE Constr SET Constrstatus=:delStatus WHERE Baseconstr.Constrid=:constrid")
                        .SetInt32("delStatus", 2)
                        .SetInt32("constrid", rarc.Constr.Constrid);

                    int upRc = q.ExecuteUpdate();

                    if (upRc > 0)
                    {
                        _log.InfoFormat("Marked {0} former #USER rules for deletion", upRc);
                    }

                    rarc.IsProcessed = true;
                }, IsolationLevel.ReadUncommitted);

                // The switch reads the status held in the entry's mapped Constr, not the current
                // database row.
                int currentStatus = rarc.Constr.Constrstatus;

                switch (currentStatus)
                {
                    case 1:
                    case 11:
                        int newStatus = 0;
                        try
                        {
                            ProcessRuleUpdate(rarc);
                            rarc.IsProcessed = true;
                        }
                        catch (Exception ex)
                        {
                            _log.Error($@"Error while maintaining update for access rule {rarc.Constr.Constraintname} (ID: {rarc.Constr.Constrid})", ex);
                            newStatus = 99;
                        }

                        // An entry counts as the last for its rule when no entry with the same
                        // Constrid is still unprocessed; if rule 7 has three entries, the first
                        // and second still see a later entry with IsProcessed false and only the
                        // third passes, so the final status is written once, unless an error
                        // forces it earlier.
                        bool lastUpdateTask = normalRulesToProcess.Where(r => r.Constr.Constrid == rarc.Constr.Constrid && !r.IsProcessed).Count() == 0;
                        if (lastUpdateTask || newStatus == 99)
                        {
                            // Only a row still in status 11 gets the new status (0 on success, 99
                            // on error), so a status changed elsewhere in the meantime is left
                            // alone; its base rule, if any, is queued for the reset check.
                            UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
                            {
                                Constr rule = session.Get<Constr>(rarc.Constr.Constrid);
                                int oldStatus = rule.Constrstatus;

                                //0 = Aktiv, 1 = in Bearbeitung, 2 = löschen, 99 = Fehler beim Anwenden
                                if (oldStatus == 11)
                                {
                                    rule.Constrstatus = newStatus;
                                    session.Update(rule);

                                    if (rule.Baseconstr != null)
                                    {
                                        baseConstraintsToCheckForReset.Add(rule.Baseconstr.Constrid);
                                    }
                                }

                                // Every object parked at Updateabspath 4 by ProcessRuleUpdate for
                                // scope or hierarchic rules is moved to 1, across all rules, not
                                // only this one.
                                IQuery q = session.CreateQuery("UPDATE Objects SET Updateabspath=1 WHERE Updateabspath=:pausedStatus")
                                    .SetInt32("pausedStatus", 4);

                                int upRc = q.ExecuteUpdate();
                                return;
                            }, IsolationLevel.ReadUncommitted);
                        }
                        break;
                    case 2:
                    case 12:
                        // The entry's Aclsecurity rows are removed; once the rule's last entry is
                        // done, its Groupsandrules, Constrlookup and Constritems rows are deleted
                        // first and the Constr row itself last.
                        ProcessRuleDeletion(rarc);
                        rarc.IsProcessed = true;

                        bool lastDelTask = normalRulesToProcess.Where(r => r.Constr.Constrid == rarc.Constr.Constrid && !r.IsProcessed).Count() == 0;
                        if (lastDelTask)
                        {
                            UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
                            {
                                Constr rule = session.Get<Constr>(rarc.Constr.Constrid);
                                int upRc = 0;
                                try
                                {
                                    IQuery q = session.CreateQuery("DELETE FROM Groupsandrules WHERE Rule=:constrId")
                                        .SetInt32("constrId", rule.Constrid);

                                    upRc = q.ExecuteUpdate();

                                    IQuery q1 = session.CreateQuery("DELETE FROM Constrlookup WHERE Constr=:constr")
                                        .SetParameter("constr", rule);

                                    upRc = q1.ExecuteUpdate();

                                    // For type H the base rule id is read from the loaded entity
                                    // before its row is deleted, and queued for the reset check.
                                    if (rule.Constrainttype.Equals("H", StringComparison.OrdinalIgnoreCase))
                                    {
                                        baseConstraintsToCheckForReset.Add(rule.Baseconstr.Constrid);
                                    }

                                    IQuery q2 = session.CreateQuery("DELETE FROM Constritems WHERE Constr=:constr")
                                        .SetParameter("constr", rule);
                                    upRc = q2.ExecuteUpdate();

                                    IQuery q3 = session.CreateQuery("DELETE FROM Constr WHERE Constrid=:constrId")
                                        .SetInt32("constrId", rule.Constrid);
                                    upRc = q3.ExecuteUpdate();
                                }
                                catch (Exception ex)
                                {
                                    _log.Error($@"Error while processing deletion for access rule {rarc.Constr.Constraintname} (ID: {rarc.Constr.Constrid})", ex);
                                    // Any failing delete leaves the rule in place marked 99.
                                    rule.Constrstatus = 99;
                                    session.Update(rule);
                                }
                            }, IsolationLevel.ReadUncommitted);
                        }
                        break;
                    case 0:
                        break;
                    default:
                        break;
                }
                // The security cache is cleared after every entry, whatever its status.
                BusinessAccessRuleSecurity.ClearSecurityCache();
            }

            // E-rule based acl security record deletion for removed object type assignments
            foreach (Constr rule in rulesUpdated.Where(x => x.Constrainttype.Equals("E", StringComparison.CurrentCultureIgnoreCase) && (x.Constrstatus == 11 || x.Constrstatus == 1)))
            {
                IList<Aclsecurity> securityRecordsToDelete = null;

                // Deletes, 250 at a time, Aclsecurity rows of this rule whose object's type is no
                // longer listed in the rule's Constrlookup; deleted rows no longer match, so the
                // loop ends on the first empty batch. Affected objects get Updateabspath 1 and the
                // cache is cleared per batch.
                do
                {
                    UnitOfWorkHelpers.Run(unitOfWork, delegate(NHibernate.ISession session)
                    {
                        var sql =
                            @"SELECT a 
                        FROM Aclsecurity a 
                        INNER JOIN Objects o ON a.Secobject = o.Objectid 
                        WHERE a.Secrule = :constrid 
                        AND NOT EXISTS (
                            SELECT 1 FROM Constrlookup g 
                            WHERE g.Objecttype = o.Objecttype 
                            AND g.Constr = :constrid
                        )";

                        IQuery q = session.CreateQuery(sql);

                        q.SetInt32("constrid", rule.Constrid);
                        q.SetMaxResults(250);

                        securityRecordsToDelete = q.List<Aclsecurity>();
                        
                        if (securityRecordsToDelete != null && securityRecordsToDelete.Count > 0)
                        {
                            var securityIds = securityRecordsToDelete.Select(x => x.Securityid).ToList();
                            IQuery deleteQuery = session.CreateQuery(@"DELETE FROM Aclsecurity WHERE Securityid IN (:secids)")
                                .SetParameterList("secids", securityIds);

                            int rc = deleteQuery.ExecuteUpdate();

                            var objectIds = securityRecordsToDelete.Select(x => x.Secobject).Distinct().ToList();
                            IQuery objectUpdateQuery = session.CreateQuery(@"UPDATE Objects SET Updateabspath=:updateAbspath WHERE Objectid IN (:objids)")
                                .SetInt32("updateAbspath", 1)
                                .SetParameterList("objids", objectIds);

                            int objUpc = objectUpdateQuery.ExecuteUpdate();

                            BusinessAccessRuleSecurity.ClearSecurityCache();
                            _log.DebugFormat("Deleted {0} AclSecurity records for access rule '{1}' (ID: {2}) due to removed object type assignments", rc, rule.Constraintname, rule.Constrid);
                        }
                    }, IsolationLevel.ReadUncommitted);
                } while (securityRecordsToDelete != null && securityRecordsToDelete.Count > 0);
            }

            // Runs CheckAndResetBaseRule once per collected id, in a single Run call after all
            // rule processing above.
            if (baseConstraintsToCheckForReset.Count > 0)
            {
                UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
                {
                    HashUserRuleHelper hashUserRuleHelper = new HashUserRuleHelper(session);

                    foreach (int constrId in baseConstraintsToCheckForReset)
                    {
                        Constr rule = session.Get<Constr>(constrId);
                        hashUserRuleHelper.CheckAndResetBaseRule(rule);
                    }

                }, IsolationLevel.ReadUncommitted);
            }
            return batchCount;
        }

        /// <summary>
        /// Brings Aclsecurity in line with one update entry in two loops of 250-row batches: first
        /// every matching object gets a row carrying the rule's current Sectoken, then rows of this
        /// rule and object type whose token is null or different are deleted. Each batch writes
        /// index worker commands inside its Run call and activates them only after that call
        /// returns.
        /// </summary>
        private void ProcessRuleUpdate(RuleAccessRightConstraint rarc)
        {
            // True for rules of type E (any case) that are hierarchic or have an Objecttype above
            // 0, e.g. type e with Objecttype 5; such rules create no new rows here and instead
            // park matched objects at Updateabspath 4.
            bool isScopeOrHierarchicRule = rarc.Constr.Constrainttype.Equals("E", StringComparison.CurrentCultureIgnoreCase) && (rarc.Constr.IsHierarchic || rarc.Constr.Objecttype > 0);

            int maxBatchSize = 250;
            int currentBatchSize = 0;

            UnitOfWork unitOfWork = new UnitOfWork();

            do
            {
                List<int> activateIndexWorkerQueueCommandObjectsList = new List<int>();


                UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
                {
                    // Finds an Aclsecurity row for the outer object with this rule and the current
                    // token; it refers to the alias obj, so the deserialized criteria must use
                    // that alias for Objects.
                    DetachedCriteria dcAclSecurity = DetachedCriteria.For<Aclsecurity>("acl")
                        .Add(Restrictions.EqProperty("acl.Secobject", "obj.Objectid"))
                        .Add(Restrictions.Eq("acl.Secrule", rarc.Constr.Constrid))
                        .Add(Restrictions.Eq("acl.Sectoken", rarc.Constr.Sectoken))
                        .SetProjection(Projections.Property("acl.Secobject"));

                    DetachedCriteria dc = ExtensionHelper.DeserializeDetachedCriteria(rarc.SerializedRuleCriteria);

                    // Objects must match the rule's criteria, have no current-token row, have
                    // Updateabspath 0 and Deleteflag at most 2, and match the entry's system
                    // reference and object type; the NHibernate timeout is 480 seconds.
                    NHibernate.ICriteria crit = dc.GetExecutableCriteria(session)
                        .Add(Subqueries.NotExists(dcAclSecurity))
                        .Add(Restrictions.Eq("obj.Updateabspath", 0))
                        .Add(Restrictions.Le("obj.Deleteflag", 2))
                        .Add(Restrictions.Eq("obj.Systemreference", rarc.Constr.Systemreference))
                        .Add(Restrictions.Eq("obj.Objecttype", rarc.ObjectTypeId))
                        .SetMaxResults(maxBatchSize)
                        .SetTimeout(480);

                    IList<Objects> results = crit.List<Objects>();
                    List<int> resultIds = StaticObjects.AutoMapperInstance.Map<IList<Objects>, List<int>>(results);

                    currentBatchSize = results.Count;

                    // Rows of this rule on the found objects that carry another token are reused
                    // below rather than duplicated.
                    NHibernate.ICriteria alt_crit = session.CreateCriteria<Aclsecurity>("a")
                        .Add(Restrictions.In("a.Secobject", resultIds))
                        .Add(Restrictions.Eq("a.Secrule", rarc.Constr.Constrid))
                        .Add(Restrictions.Not(Restrictions.Eq("a.Sectoken", rarc.Constr.Sectoken)));

                    IList<Aclsecurity> alternateSecurityResults = alt_crit.List<Aclsecurity>();

                    // Every object handled leaves the result set for the next batch: it gets a new
                    // current-token row, has its existing row's token replaced, or is moved to
                    // Updateabspath 4, so the do loop ends when a batch comes back empty.
                    foreach (var item in results)
                    {
                        Aclsecurity sec = alternateSecurityResults.Where(x => x.Secobject == item.Objectid).FirstOrDefault();
                        if (sec == null && isScopeOrHierarchicRule == false)
                        {
                            // New rows have user 0, type 1, right 0 and the rule's token; the
                            // object is both queued for indexing and listed for activation.
                            sec = new Aclsecurity()
                            {
                                Secobject = item.Objectid,
                                Secuser = 0,
                                Secrule = rarc.Constr.Constrid,
                                Sectype = 1,
                                Secright = 0,
                                Validfrom = DateTime.Now,
                                Validto = new DateTime(2099, 12, 31),
                                Datecreated = DateTime.Now,
                                Usercreated = 2,
                                Createdusername = "SYSTEM",
                                Sectoken = rarc.Constr.Sectoken
                            };

                            session.Save(sec);
                            IndexDataCollectorBackgroundTask.WriteNewIndexWorkerQueueCommand(new IndexDataCollectorBackgroundTask.IndexWorkerQueueCommand()
                            {
                                Idxobject = item.Objectid,
                                Taskpending = "IND"
                            });

                            activateIndexWorkerQueueCommandObjectsList.Add(item.Objectid);
                        }
                        else if (sec != null)
                        {
                            sec.Dateedited = DateTime.Now;
                            sec.Useredited = 2;
                            sec.Editedusername = "SYSTEM";
                            sec.Sectoken = rarc.Constr.Sectoken;
                            session.Update(sec);
                        }

                        if (isScopeOrHierarchicRule)
                        {
                            item.Updateabspath = 4;
                            session.Update(item);
                        }
                    }

                }, System.Data.IsolationLevel.ReadUncommitted);

                ActivateIndexWorkerQueueCommands(activateIndexWorkerQueueCommandObjectsList);
            }
            while (currentBatchSize > 0);

            // Deleted rows no longer match the query, so this loop also ends on the first empty
            // batch.
            do
            {
                List<int> activateIndexWorkerQueueCommandObjectsList = new List<int>();

                UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
                {
                    IQuery q = session.CreateQuery(@"SELECT a FROM Aclsecurity a, Objects o 
                        WHERE a.Secobject=o.Objectid
                          AND a.Secrule = :constrid
                          AND o.Objecttype = :objecttypeid
                          AND ( a.Sectoken IS NULL OR a.Sectoken <> :newsectoken)");

                    q.SetMaxResults(maxBatchSize);
                    q.SetInt32("constrid", rarc.Constr.Constrid);
                    q.SetInt32("objecttypeid", rarc.ObjectTypeId);
                    q.SetGuid("newsectoken", rarc.Constr.Sectoken);

                    IList<Aclsecurity> results = q.List<Aclsecurity>();
                    currentBatchSize = results.Count;

                    if (results.Count > 0)
                    {
                        // The mapped list is used as the Securityid values of the delete, and
                        // every returned row's object id is queued for reindexing.
                        List<int> resultIds = StaticObjects.AutoMapperInstance.Map<IList<Aclsecurity>, List<int>>(results);
                        activateIndexWorkerQueueCommandObjectsList.AddRange(results.Select(x => x.Secobject));

                        IQuery q2 = session.CreateQuery(@"DELETE FROM Aclsecurity a WHERE a.Securityid IN (:idList)")
                            .SetParameterList("idList", resultIds.ToList());

                        int rc = q2.ExecuteUpdate();

                        foreach (int item in activateIndexWorkerQueueCommandObjectsList)
                        {
                            IndexDataCollectorBackgroundTask.WriteNewIndexWorkerQueueCommand(new IndexDataCollectorBackgroundTask.IndexWorkerQueueCommand()
                            {
                                Idxobject = item,
                                Taskpending = "IND"
                            });
                        }
                    }
                }, System.Data.IsolationLevel.ReadUncommitted);

                ActivateIndexWorkerQueueCommands(activateIndexWorkerQueueCommandObjectsList);
            }
            while (currentBatchSize > 0);
        }

        /// <summary>
        /// Deletes all Aclsecurity rows of the entry's rule, regardless of token or object type,
        /// 250 per Run call, queuing and then activating an index command for each affected object
        /// until a query returns no rows.
        /// </summary>
        private void ProcessRuleDeletion(RuleAccessRightConstraint rarc)
        {
            int maxBatchSize = 250;
            int currentBatchSize = 0;

            UnitOfWork unitOfWork = new UnitOfWork();

            do
            {
                List<int> activateIndexWorkerQueueCommandObjectsList = new List<int>();

                UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession session)
                {
                    NHibernate.ICriteria crit = session.CreateCriteria<Aclsecurity>()
                        .Add(Restrictions.Eq("Secrule", rarc.Constr.Constrid))
                        .SetMaxResults(maxBatchSize);

                    IList<Aclsecurity> results = crit.List<Aclsecurity>();
                    currentBatchSize = results.Count;

                    if (currentBatchSize > 0)
                    {
                        List<int> resultIds = StaticObjects.AutoMapperInstance.Map<IList<Aclsecurity>, List<int>>(results);
                        activateIndexWorkerQueueCommandObjectsList.AddRange(results.Select(x => x.Secobject));

                        IQuery q = session.CreateQuery(@"DELETE FROM Aclsecurity a WHERE a.Securityid IN (:idList)")
                            .SetParameterList("idList", resultIds.ToList());

                        int rc = q.ExecuteUpdate();

                        foreach (int item in activateIndexWorkerQueueCommandObjectsList)
                        {
                            IndexDataCollectorBackgroundTask.WriteNewIndexWorkerQueueCommand(new IndexDataCollectorBackgroundTask.IndexWorkerQueueCommand()
                            {
                                Idxobject = item,
                                Taskpending = "IND"
                            });
                        }
                    }
                }, System.Data.IsolationLevel.ReadUncommitted);

                ActivateIndexWorkerQueueCommands(activateIndexWorkerQueueCommandObjectsList);
            }
            while (currentBatchSize > 0);
        }

        /// <summary>
        /// A null or empty list does nothing; each id is activated separately, so an object listed
        /// twice is activated twice.
        /// </summary>
        private void ActivateIndexWorkerQueueCommands(List<int> listOfObjectIds)
        {
            if (listOfObjectIds != null && listOfObjectIds.Count > 0)
            {
                foreach (var objId in listOfObjectIds)
                {
                    IndexDataCollectorBackgroundTask.ActivateIndexWorkerQueueCommand(objId);
                }
            }
        }

        /// <summary>
        /// Number of object write locks currently held in the static table.
        /// </summary>
        internal static int GetAclSecurityWriteLockCount()
        {
            return AclSecurityWriteLockDictionary.Count;
        }

        #region LockTable for Object Security Updates

        /// <summary>
        /// Static, so one lock per object id is shared by every instance and thread in the process;
        /// each entry records when and from which class type the lock was taken.
        /// </summary>
        private static ConcurrentDictionary<int, AclSecurityWriteLockElement> AclSecurityWriteLockDictionary = new ConcurrentDictionary<int, AclSecurityWriteLockElement>();

        private class AclSecurityWriteLockElement
        {
            internal int ObjectId;
            internal DateTime DateAdded;
            internal string SourceClass;
        }

        /// <summary>
        /// Returns true once the lock for objectId is added. Without waitForAdding a held lock
        /// makes it return false at once. With it, the call retries every 200 ms with no upper
        /// limit and removes a lock older than 2 minutes: a lock added 3 minutes ago is removed
        /// after the first wait and the next TryAdd succeeds.
        /// </summary>
        internal static bool AddWAclSecurityWriteLock(object sender, int objectId, bool waitForAdding = false)
        {
            AclSecurityWriteLockElement element = new AclSecurityWriteLockElement()
            {
                ObjectId = objectId,
                DateAdded = DateTime.Now,
                SourceClass = sender.GetType().Name
            };

            bool result = false;

            do
            {
                // Refreshed before every attempt, so a lock that finally gets in is dated from its
                // own insertion and not from the first try, which would make other waiters treat
                // it as stale sooner.
                element.DateAdded = DateTime.Now;
                result = AclSecurityWriteLockDictionary.TryAdd(objectId, element);

                if (waitForAdding && !result)
                {
                    Thread.Sleep(200);

                    if (AclSecurityWriteLockDictionary.TryGetValue(objectId, out AclSecurityWriteLockElement storedAclLockElement))
                    {
                        // locks older than 2 minutes are considered stale and removed
                        if (storedAclLockElement.DateAdded.AddMinutes(2) < DateTime.Now)
                        {
                            // Another thread can remove the same entry first; only the thread
                            // whose TryRemove succeeds logs.
                            if (AclSecurityWriteLockDictionary.TryRemove(objectId, out storedAclLockElement))
                            {
                                _log.WarnFormat("Removed stale AclSecurity write lock from object id {0}, added {1}, source {2}", objectId, storedAclLockElement.DateAdded, storedAclLockElement.SourceClass);
                            }
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            while (!result);

            return result;
        }

        /// <summary>
        /// Removes the entry whatever class added it; an id with no lock is ignored.
        /// </summary>
        internal static void RemoveAclSecurityWriteLock(int objectId)
        {
            AclSecurityWriteLockElement element;
            AclSecurityWriteLockDictionary.TryRemove(objectId, out element);
        }

        #endregion
    }
}
