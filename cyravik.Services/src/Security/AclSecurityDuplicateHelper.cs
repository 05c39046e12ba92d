using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Security;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace cyravik.Services.Security
{
    /// <summary>
    /// Finds access rules whose permission rows for one object were stored more than once, flags
    /// them, and removes the extra rows in small batches so that no single statement holds locks on
    /// many rows.
    /// </summary>
    internal class AclSecurityDuplicateHelper
    {
        #region Members

        /// <summary>
        /// Static, so the schedule is shared by every helper instance. It starts at midnight today,
        /// so the first call after startup always runs a check.
        /// </summary>
        private static DateTime _nextHealthCheckRuntime = DateTime.Today;

        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// Retrieves rules for which we detected duplicated security entries during the most
        /// recent health check
        /// </summary>
        internal static System.Collections.Concurrent.ConcurrentDictionary<int, int> RulesIdentifiedWithExistingDuplicateAcls
        {
            get
            {
                return _rulesIdentifiedWithExistingDuplicateAcls;
            }
        }
        /// <summary>
        /// The key and the value are both the rule id, so the dictionary is used only as a
        /// concurrent set.
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<int, int> _rulesIdentifiedWithExistingDuplicateAcls = new System.Collections.Concurrent.ConcurrentDictionary<int, int>();

        /// <summary>
        /// Deletes at most 500 rows per call and never touches the row with the lowest id, because
        /// the filter is securityid &gt; minSecurityId. The caller repeats it until nothing is
        /// deleted.
        /// </summary>
        private const string _cleanDuplicatesInBatch_MSSQL = @"DELETE FROM dwadmin.aclsecurity WHERE securityid IN
            (SELECT TOP 500 securityid FROM dwadmin.aclsecurity WHERE sectype=1 AND secrule=:ruleId AND secobject=:objId AND securityid>:minSecurityId)";
        /// <summary>
        /// Same batch delete as the SQL Server version, written with LIMIT because PostgreSQL has
        /// no TOP.
        /// </summary>
        private const string _cleanDuplicatesInBatch_PostgreSQL = @"DELETE FROM dwadmin.aclsecurity WHERE securityid IN
            (SELECT securityid FROM dwadmin.aclsecurity WHERE sectype=1 AND secrule=:ruleId AND secobject=:objId AND securityid>:minSecurityId LIMIT 500)";

        private UnitOfWork _uow = null;

        /// <summary>
        /// Per instance, unlike the schedule. It only blocks a new check on the same helper while
        /// that helper's fix is running.
        /// </summary>
        private bool _healthCorrectionIsRunning = false;

        #endregion

        /// <summary>
        /// Constructs the helper object
        /// </summary>
        /// <param name="uow"></param>
        internal AclSecurityDuplicateHelper(UnitOfWork uow)
        {
            _uow = uow;
        }

        /// <summary>
        /// Decides if it is time for a health check 
        /// </summary>
        internal bool IsItTimeForHealthCheck()
        {
            // Only the first caller past the due time gets true, because the next run time is
            // moved forward right away. Two threads can still both pass here, since the read and
            // the write are not atomic.
            if (_nextHealthCheckRuntime < System.DateTime.Now && !_healthCorrectionIsRunning)
            {
                // prepare for next execution
                int nextRandomPunch = new Random().Next(120);
                // The next check falls between 02:00 and 03:59 tomorrow. Next(120) gives 0 to 119
                // minutes, so each run lands at a different time.
                _nextHealthCheckRuntime = System.DateTime.Today.AddDays(1).AddHours(2).AddMinutes(nextRandomPunch);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// If the system property does not say otherwise, the health check should be followed 
        /// by a health fix.
        /// </summary>
        /// <returns></returns>
        internal bool DoWeRunHealthFix()
        {
            bool runHealthCheck = true;

            UnitOfWorkHelpers.Run(_uow, session =>
            {
                BusinessConnector myBusiness = new cyravik.Services.Common.BusinessConnector(session);

                // The fix runs unless the configuration value says yes to preventing it.
                runHealthCheck = (!myBusiness.Configuration.GetBooleanForYesNoConfigurationValue(
                    "server", "accessruleupdatebackgroundtask", "preventfixafterhealthcheck"));
            }, System.Data.IsolationLevel.ReadUncommitted);

            return runHealthCheck;
        }



        /// <summary>
        /// Searches for AclSecurity rows which are duplicates of one another.
        /// </summary>
        /// <remarks>
        /// Returns all objects lists where duplicates have been detected
        /// </remarks>
        internal IList<int> PerformHealthCheck()
        {
            IList<int> rulesWithDuplicateAcls = null;

            UnitOfWorkHelpers.Run(_uow, session =>
            {

                // Returns each rule that has more than one type 1 row for at least one object.
                // DISTINCT is needed because one rule can have duplicates on many objects.
                var duplicateQuery = session.CreateQuery(@"SELECT DISTINCT Secrule 
                        FROM Aclsecurity 
                        WHERE Sectype=1 
                        GROUP BY Secobject, Secrule 
                        HAVING COUNT(Securityid)>1");

                rulesWithDuplicateAcls = duplicateQuery.List<int>();

                // NHibernate may return a list that rejects Add, and the loop below adds to this
                // list.
                if (rulesWithDuplicateAcls != null && rulesWithDuplicateAcls.Count > 0)
                {
                    // for the constraints which have duplicate entries, we update the constrStatus to indicate that the
                    // duplicates are being removed
                    var identifiedRuleQuery = session.CreateQuery("UPDATE Constr SET Constrstatus=:dupRemovalStatus WHERE Constrid IN (:ruleList)");
                    identifiedRuleQuery.SetInt32("dupRemovalStatus", (int)cyravik.Contract.Common.dvConstraintStatus.AclDuplicateRemovalInProgress);
                    identifiedRuleQuery.SetParameterList("ruleList", rulesWithDuplicateAcls);
                    identifiedRuleQuery.ExecuteUpdate();

                    // we clear all ACL security entries in the cache - after all, some of them may have been removed
                    BusinessAccessRuleSecurity.ClearSecurityCache();

                    // constraints which are still showing flagged as in-progress but which are not present in the rule 
                    // list are no longer having duplicates (maybe they have been cleaned up already).
                    var resetPreviouslyFixedRulesQuery = session.CreateCriteria<Constr>()
                        .Add(Restrictions.Eq("Constrstatus", (int)cyravik.Contract.Common.dvConstraintStatus.AclDuplicateRemovalInProgress))
                        .Add(Restrictions.Not(Restrictions.In("Constrid", rulesWithDuplicateAcls.ToList())));

                    // Rules still flagged from an earlier run are added to the result even though
                    // they no longer have duplicates. The fix then runs for them and sets their
                    // status back to OK.
                    IList<Constr> constrList = resetPreviouslyFixedRulesQuery.List<Constr>();
                    foreach (var constr in constrList)
                    {
                        int dupFixedConstrId = constr.Constrid;
                        if (!rulesWithDuplicateAcls.Contains(dupFixedConstrId))
                            rulesWithDuplicateAcls.Add(dupFixedConstrId);
                    }


                    // whatever results are present in this query - we note down all rule ids in the central
                    // dictionary for later lookups!
                    _rulesIdentifiedWithExistingDuplicateAcls.Clear();
                    // Cleared and refilled, so the set always matches the latest check.
                    foreach (var ruleId in rulesWithDuplicateAcls)
                    {
                        _rulesIdentifiedWithExistingDuplicateAcls[ruleId] = ruleId;
                    }
                }
                else
                {
                    // no objects with duplicate ACL entries - therefore clear any formerly known acl duplicates
                    _rulesIdentifiedWithExistingDuplicateAcls.Clear();
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            // If the query threw, this variable is still null and this line fails.
            if (rulesWithDuplicateAcls.Count > 0)
            {
                _log.WarnFormat("Security health check: Found {0} rules with duplicate ACL entries. IDs: {1}", rulesWithDuplicateAcls.Count, string.Join(", ", rulesWithDuplicateAcls));
            }

            return rulesWithDuplicateAcls;
        }




        /// <summary>
        /// Returns null when the row has no duplicates or is not a valid type 1 row. Otherwise it
        /// gives the lowest id to keep and the number of extra rows, for example 3 rows gives
        /// DuplicateCount 2.
        /// </summary>
        internal AclSecurityDuplicate PerformHealthCheckForSingleAclsecurityObject(Aclsecurity aclsecurity)
        {
            if (aclsecurity == null || aclsecurity.Sectype != 1 || aclsecurity.Secrule <= 0 || aclsecurity.Secobject <= 0)
                return null;

            AclSecurityDuplicate affectedACL = null;

            UnitOfWorkHelpers.Run(_uow, session =>
            {
                var duplicateQuery = session.CreateQuery(@"SELECT MIN(Securityid), COUNT(Securityid)-1, Secobject 
                        FROM Aclsecurity
                        WHERE Sectype=1 AND Secrule=:ruleId
                        AND Secobject=:objId
                        GROUP BY Secobject
                        HAVING COUNT(Securityid)-1>0");
                duplicateQuery.SetInt32("ruleId", aclsecurity.Secrule);
                duplicateQuery.SetInt32("objId", aclsecurity.Secobject);

                // One row at most, because the query filters on a single object and groups by that
                // object.
                object[] queryResult = duplicateQuery.UniqueResult() as object[];
                if (queryResult != null)
                {
                    affectedACL = new AclSecurityDuplicate()
                    {
                        MinimumSecurityId = Convert.ToInt32(queryResult[0]),
                        DuplicateCount = Convert.ToInt32(queryResult[1]),
                        ObjectId = Convert.ToInt32(queryResult[2]),
                        Secrule = aclsecurity.Secrule
                    };
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            return affectedACL;
        }


        /// <summary>
        /// Remove duplicate security entries for the specific rule. This runs as a background task.
        /// </summary>
        /// <param name="uow"></param>
        /// <param name="affectedRuleId"></param>
        internal void PerformHealthFix(UnitOfWork uow, int affectedRuleId)
        {
            // Set before the try, so the finally always clears it, even when an error is only
            // logged.
            _healthCorrectionIsRunning = true;
            try
            {
                try
                {
                    int PickBatchSize = 100;
                    int remainingDuplicates = 0;

                    // Repeats until the query finds no object with more than one row for the rule.
                    // If a delete keeps failing without throwing, this loop never ends.
                    do
                    {
                        List<AclSecurityDuplicate> dupArgsForCleanup = this.RetrieveDuplicateDetailsForRule(uow, affectedRuleId, PickBatchSize);

                        remainingDuplicates = dupArgsForCleanup.Count;

                        foreach (var dupArg in dupArgsForCleanup)
                        {
                            CleanUpDuplicateAclsForObjectAndRule(uow, dupArg);
                        }
                    } while (remainingDuplicates > 0);

                    UnitOfWorkHelpers.Run(uow, session =>
                    {
                        // now that cleanup has been finished, we reset the constraint status to the default value.
                        var ruleToBeUpdated = session.Get<Constr>(affectedRuleId);
                        // Runs only after every duplicate is gone. On error the status stays in
                        // progress, so the next check picks the rule up again.
                        ruleToBeUpdated.Constrstatus = (int)cyravik.Contract.Common.dvConstraintStatus.Normal;
                        session.Update(ruleToBeUpdated);

                        _log.InfoFormat("Finished health check for rule ID {0}", affectedRuleId);

                        if (_rulesIdentifiedWithExistingDuplicateAcls.ContainsKey(affectedRuleId))
                        {
                            int removedDupRuleId;
                            _rulesIdentifiedWithExistingDuplicateAcls.TryRemove(affectedRuleId, out removedDupRuleId);
                        }

                    }, System.Data.IsolationLevel.ReadUncommitted);
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("Error trying to remove duplicate AclSecurity rows for rule ID {0}. Details: {1}", affectedRuleId, ex.ToString());
                }
            }
            finally
            {
                _healthCorrectionIsRunning = false;
            }
        }


        /// <summary>
        /// Retrieves a list of duplicates to be cleaned up for a given constraint id.
        /// </summary>
        /// <param name="uow"></param>
        /// <param name="ruleWithDupAcls"></param>
        /// <param name="maxBatchSize"></param>
        /// <returns></returns>
        private List<AclSecurityDuplicate> RetrieveDuplicateDetailsForRule(UnitOfWork uow, int ruleWithDupAcls, int maxBatchSize)
        {
            _log.InfoFormat("Retrieving duplicate ACL entry details for rule constraint ID {0}", ruleWithDupAcls);

            List<AclSecurityDuplicate> dupsForCleanup = new List<AclSecurityDuplicate>();

            UnitOfWorkHelpers.Run(uow, session =>
            {
                var objCountquery = session.CreateQuery(@"SELECT MIN(Securityid), COUNT(Securityid)-1, Secobject 
                        FROM Aclsecurity
                        WHERE Sectype=1 AND Secrule=:ruleId
                        GROUP BY Secobject
                        HAVING COUNT(Securityid)-1>0");
                objCountquery.SetInt32("ruleId", ruleWithDupAcls);
                // Works on at most 100 objects per pass. The caller queries again until none are
                // left.
                objCountquery.SetMaxResults(maxBatchSize);

                var queryResult = objCountquery.List();
                foreach (object[] row in queryResult)
                {
                    dupsForCleanup.Add(new AclSecurityDuplicate()
                    {
                        MinimumSecurityId = Convert.ToInt32(row[0]),
                        DuplicateCount = Convert.ToInt32(row[1]),
                        ObjectId = Convert.ToInt32(row[2]),
                        Secrule = ruleWithDupAcls
                    });
                }
            }, System.Data.IsolationLevel.ReadUncommitted);
            return dupsForCleanup;
        }
        /// <summary>
        /// Cleans up a duplicate ACL-security object and rule combination
        /// </summary>
        /// <param name="uow"></param>
        /// <param name="dupDetailsForCleanup"></param>
        internal void CleanUpDuplicateAclsForObjectAndRule(UnitOfWork uow, AclSecurityDuplicate dupDetailsForCleanup)
        {
            // Stays 0 if the delete throws, which ends the loop.
            int delBatchCount = 0;
            int delTotalCount = 0;

            do
            {
                UnitOfWorkHelpers.Run(uow, session =>
                {
                    // A pause before each batch to leave room for other database work.
                    System.Threading.Thread.Sleep(200);

                    // now, remove the smallest securityIDs from the aclsecurity table in stages. It is architecturally
                    // assumed that the lowest IDs are the oldest ones.
                    string completeSql = null;
                    // Only SQL Server and PostgreSQL are covered here. For any other engine
                    // completeSql stays null.
                    if (StaticObjects.GlobalDatabaseManager.DatabaseInformation.Engine == DatabaseEngine.MSSQL)
                    {
                        completeSql = _cleanDuplicatesInBatch_MSSQL;
                    }
                    else if (StaticObjects.GlobalDatabaseManager.DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
                    {
                        completeSql = _cleanDuplicatesInBatch_PostgreSQL;
                    }

                    var delDupsQuery = session.CreateSQLQuery(completeSql);
                    delDupsQuery.SetInt32("ruleId", dupDetailsForCleanup.Secrule);
                    delDupsQuery.SetInt32("objId", dupDetailsForCleanup.ObjectId);
                    delDupsQuery.SetInt32("minSecurityId", dupDetailsForCleanup.MinimumSecurityId);

                    delBatchCount = delDupsQuery.ExecuteUpdate();
                    delTotalCount += delBatchCount;
                }, System.Data.IsolationLevel.ReadUncommitted);
            }
            while (delBatchCount > 0);

            _log.InfoFormat("Removed {0} duplicate AclSecurity entries for rule constraint ID {1} and object ID {2}",
                delTotalCount, dupDetailsForCleanup.Secrule, dupDetailsForCleanup.ObjectId);
        }

        /// <summary>
        /// Helper class to describe a tuple containing object-id, rule-id, minimum security id and 
        /// number of duplicate entries.
        /// </summary>
        internal class AclSecurityDuplicate
        {
            public int ObjectId { get; set; }
            public int Secrule { get; set; }
            public int MinimumSecurityId { get; set; }
            /// <summary>
            /// The number of rows beyond the one that is kept, so it is the row count minus one.
            /// </summary>
            public int DuplicateCount { get; set; }
        }
    }
}
