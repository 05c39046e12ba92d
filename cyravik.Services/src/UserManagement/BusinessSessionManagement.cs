/*
 * Manages persisted user sessions (Usersessions rows) through an NHibernate session. Logins go
 * through ConnectSession. It resolves an already connected session by GUID or an old one by
 * reactivation token, then handles the user's other connected sessions. For new or reactivated
 * sessions it enforces the concurrent-user and workflow-user license limits before creating or
 * updating the row. RefreshSession validates a session and keeps a copy in the
 * CACHEREGION_SECURITY cache. Every update, disconnect and delete removes that cache entry and the
 * user's CACHEREGION_SECUREDCONTENT entry, so the next refresh reloads from the database. Deletion
 * and refresh serialize on one static lock shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using cyravik.AuthenticationModule.Api;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Data.Dal;
using cyravik.Services.AuthenticationModule;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.History;
using cyravik.Services.Licensing;
using Mono.Posix;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;

namespace cyravik.Services.UserManagement
{
    //Session Management ----------------------------------------------------------
    internal class BusinessSessionManagement : Common.BusinessBase
    {
        /// <summary>
        /// A per-instance log4net logger obtained under the name "TwoFactorAuthentication".
        /// </summary>
        protected log4net.ILog _2falog = log4net.LogManager.GetLogger("TwoFactorAuthentication");

        /// <summary>
        /// All queries and saves in this class go through the NHibernate session passed here, which
        /// the base class exposes as Session.
        /// </summary>
        internal BusinessSessionManagement(NHibernate.ISession session) : base(session) { }



        /// <summary>
        /// Builds an in-memory session for workflow API calls and does not save it; callers that
        /// need it persisted must save it themselves. Because amc and iam are passed as null,
        /// CreateSessionObject sets AuthenticationModuleConfigurationId 0, an expiry 30 days ahead
        /// and a disconnection interval of 20. The session type is 0.
        /// </summary>
        internal Usersessions CreateSessionForWorkflowApi(Objects userObject, Objects groupObject, string hostIP,string uiCulture)
        {
            Usersessions oSession = CreateSessionObject(userObject, groupObject,new AuthenticationInformation()
            {
                CallingIpAddress = hostIP,
                UiCulture = uiCulture,
                SessionType = 0
            }, null, null, WorkflowUserStatus.LicensedWorkflowUser);
            // The session always runs in the import context here, independent of the caller's
            // group memberships.
            oSession.CurrentExecutionContext = cyravik.Data.Dal.ExecutionContext.DvImportContext;
            // These admin flags are forced to 1 after CreateSessionObject computed them from
            // groups. IsRightsAdmin and IsWorkflowMonitor are not overridden and keep their
            // computed values.
            oSession.IsAdmin = 1;
            oSession.IsBatchDeletionAdmin = 1;
            oSession.IsConstraintsAdmin = 1;
            oSession.IsImportAdmin = 1;
            oSession.IsWorkflowAdmin = 1;
            oSession.IsWorkflowRolesAdmin = 1;
            return oSession;
        }


        /// <summary>
        /// Finds the connected session with the given GUID or creates one under that exact GUID,
        /// then sets the execution context from elevated. Guid.Parse throws FormatException if guid
        /// is not a valid GUID string, before any database change.
        /// </summary>
        internal Usersessions UpdateOrCreateApiUserSession(Objects userObject, Authenticationmoduleconfiguration amc,
            IAuthenticationModule iam, bool elevated
            , string allowedIP, string guid,string uiCulture="en-GB")
        {
            // The group is the user's parent object; its id and name are copied into the session.
            Objects groupObject = Session.Get<Objects>(userObject.Parentobject);
            Usersessions oSession = GetActiveSession(Guid.Parse(guid));
            BusinessAuthenticationModuleManagement BMAM = new BusinessAuthenticationModuleManagement(this.Session);
            // No AuthenticationInformation is passed, so only the WORKFLOWUSER attribute and the
            // global workflow license count decide the status.
            WorkflowUserStatus workflowUserStatus = GetWorkflowUserStatus(userObject, groupObject);


            AuthenticationInformation ai = new AuthenticationInformation()
            {
                CallingIpAddress = allowedIP,
                SessionGuid = Guid.Parse(guid),
                UiCulture=uiCulture
            };
        // A null result means there is no Connected row with this GUID, so a disconnected row with
        // the same GUID is not reused here.
        if (oSession == null)
            {
                
                oSession = CreateSessionObject(userObject,
                    groupObject,
                    ai,
                    amc,
                    iam,workflowUserStatus);
                // CreateSessionObject generates a random GUID; it is replaced so the session is
                // addressed by the caller-supplied GUID.
                oSession.Sessionguid = guid;
                Session.Save(oSession);
            }
            else
            {
                
                // UpdateSessionObject throws if the stored session type or authentication module
                // configuration differs from the new values, and it flushes and clears the cached
                // copies itself.
                oSession = UpdateSessionObject(oSession,
                    userObject,
                    groupObject,
                    ai,
                    amc,
                    iam,
                    workflowUserStatus);
              
            }
        // The context is set after create/update because both paths leave it at whatever
        // CreateSessionObject or the stored row had.
        if(elevated)
                oSession.CurrentExecutionContext = ExecutionContext.DvImportContext;
            else oSession.CurrentExecutionContext = ExecutionContext.UserContext;

            // Runs for both branches; after Save on the create path this re-applies the execution
            // context change to the already persistent object.
            Session.Update(oSession);
            return oSession;
        }



        
        /// <summary>
        /// Creates, saves and flushes a new session so the row, and its generated Sessionid, exist
        /// before ConnectSession logs the login event against it.
        /// </summary>
        internal Usersessions CreateSession(Objects userObject, Objects groupObject,
            AuthenticationInformation ai,
            Authenticationmoduleconfiguration amc, IAuthenticationModule iam,
            WorkflowUserStatus wus
            )
        {
            Usersessions oSession = CreateSessionObject(userObject, groupObject, ai, amc, iam, wus);
            Session.Save(oSession);
            Session.Flush();
            return oSession;
        }

        /// <summary>
        /// Erzeugt das Usersession Objekt.
        /// </summary>
        /// <param name="userObject"></param>
        /// <param name="groupObject"></param>
        /// <param name="wus">Gibt an, ob der Benutzer als WorkflowUser angemeldet werden soll (siehe WorkflowUserStatus)</param>
        /// <returns></returns>
        private Usersessions CreateSessionObject(
                Objects userObject, Objects groupObject,
                AuthenticationInformation ai, Authenticationmoduleconfiguration amc,
                IAuthenticationModule iam,
                WorkflowUserStatus wus)
        {
            // Check allowance for system (reachable?)
            Registeredsystems systemObject = Business.RegisteredSystemsManagement
                .RegisteredSystemsList[userObject.Systemreference];
            // Logins into a Disabled or Deactivated registered system are rejected before any
            // session data is built. RegisteredSystemsList is indexed directly by Systemreference,
            // so an unknown system reference surfaces as a lookup failure.
            if (systemObject.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled
                || systemObject.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                throw new ApplicationException("System is locked. Cannot proceed login procedure!");

            // This id list drives every admin flag below. A flag is 1 when the system's configured
            // group id appears among the user id, parent id or related object ids.
            List<int> allUserAndGrouIds= GetAllGroupAndUserIdsForObject(userObject);

            // Prepare session data

            DateTime expires;
            // TimeSpan.MaxValue from the module means "never expires", mapped to DateTime.MaxValue
            // because DateTime.Now plus TimeSpan.MaxValue would overflow.
            if (iam != null && iam.GetSessionExpirationInterval() == TimeSpan.MaxValue)
            {
                expires = DateTime.MaxValue;
            }
            else
            {
                // Without an authentication module the default lifetime is 30 days. For example, a
                // login at 10:00 on day 1 expires at 10:00 on day 31.
                expires = DateTime.Now+
                    (iam != null ? iam.GetSessionExpirationInterval(): new TimeSpan(30,0,0,0));
            }


            
            
            // Create Object
            Usersessions oSession = new Usersessions
            {
                Hostip = ai.CallingIpAddress,
                Lastactivity = DateTime.Now,
                Sessionstarted = DateTime.Now,
                Sessionguid = Guid.NewGuid().ToString(),               
                Systemreference = userObject.Systemreference,
                Sessiontype = ai.SessionType,
                UiCulture = ai.UiCulture,
                User = userObject.Objectid,
                Userloginname = userObject.Name,
                Useremail = userObject.Mailfrom,                
                Usergroup = groupObject.Objectid,
                Usergroupname = groupObject.Name,
                IsAdmin = allUserAndGrouIds.Contains(systemObject.Admingroup) ? 1 : 0,
                IsImportAdmin = allUserAndGrouIds.Contains(systemObject.Importgroup) ? 1 : 0,
                IsBatchDeletionAdmin=allUserAndGrouIds.Contains(systemObject.Deleteadmingroup)? 1 : 0,
                IsWorkflowAdmin= allUserAndGrouIds.Contains(systemObject.Workflowadmingroup) ? 1 : 0,
                IsWorkflowRolesAdmin=allUserAndGrouIds.Contains(systemObject.Workflowrolesadmingroup) ? 1 : 0,
                IsRightsAdmin= allUserAndGrouIds.Contains(systemObject.Rightsadmingroup) ? 1 : 0, 
                IsWorkflowMonitor= (Business.WorkflowConfiguration.GetAllowedWorkflowsDictionary(
                    dvWorkflowRegistrationType.Monitor, 
                    userObject.Objectid,
                    allUserAndGrouIds).Count>0)? 1 : 0, 
                IsConstraintsAdmin= allUserAndGrouIds.Contains(systemObject.Constraintsadmingroup) ? 1 : 0,
                Sessionstate = (int)cyravik.Contract.Common.dvSessionState.Connected,
                AuthenticationModuleConfigurationId = (amc!=null) ? amc.Configurationid:0,
                LastConnect = DateTime.Now,
                Expires = expires,
                DisconnectionInterval = (iam != null ? iam.GetSessionDisconnectionInterval() : 20),
                Workflowuserstatus = (int)wus,
                AllUserAndGroupIds = allUserAndGrouIds
            };
            // The object is only built, not saved; CreateSession and UpdateOrCreateApiUserSession
            // decide when it is persisted.
            return oSession;
        }

        /// <summary>
        /// Returns the user id, its parent object id and every id from GetRelatingObjectIds, in
        /// that order. For user 42 with parent 7 and relations 9 and 11 the result is [42, 7, 9,
        /// 11]. Duplicates are kept, which does not matter for the Contains checks that consume it.
        /// </summary>
        private List<int> GetAllGroupAndUserIdsForObject(Objects userObject)
        {
            List<int> allGrouIds = new List<int>();
            allGrouIds.Add(userObject.Objectid);
            allGrouIds.Add(userObject.Parentobject);
            allGrouIds.AddRange(Business.ObjectRelations.GetRelatingObjectIds(userObject.Objectid));
            return allGrouIds;
        }

        /// <summary>
        /// Refreshes an existing session row (reactivation or API reuse) in place instead of
        /// creating a new one. It keeps Sessionguid, Sessiontype, Systemreference, User and
        /// Sessionstarted, and recomputes user data, group data, rights and lifetime.
        /// </summary>
        private Usersessions UpdateSessionObject(Usersessions session,
            Objects userObject, Objects groupObject,
            AuthenticationInformation ai, Authenticationmoduleconfiguration amc,
            IAuthenticationModule iam, WorkflowUserStatus wus)
        {
            // Check allowance for system (reachable?)
            Registeredsystems systemObject = Business.RegisteredSystemsManagement.RegisteredSystemsList[userObject.Systemreference];
            
            // The id list is built before the system status check, so GetRelatingObjectIds runs
            // even when the login is then rejected.
            List<int> allGrouIds = GetAllGroupAndUserIdsForObject(userObject);


            if (systemObject.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled
                || systemObject.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                throw new ApplicationException("System is locked. Cannot proceed session update procedure!");

            // A reused session must keep its client type; a mismatch is rejected instead of
            // silently changing the session's kind.
            if (session.Sessiontype != ai.SessionType)
                throw new ApplicationException("Client changed connection context. Cannot proceed session update procedure!");

            // amc is dereferenced here without a null check, so this path requires an
            // authentication module configuration to be supplied.
            if (session.AuthenticationModuleConfigurationId != amc.Configurationid)
                throw new ApplicationException("Client changed connection context. Cannot proceed session update procedure!");
               
            // feed the object
            session.Hostip = ai.CallingIpAddress;
            // LastConnect is also set again further down; both use the current time, so the later
            // assignment wins by a few ticks.
            session.Lastactivity = DateTime.Now;
            session.LastConnect = DateTime.Now;
            session.Userloginname = userObject.Name;
            session.Useremail = userObject.Mailfrom;            
            session.Usergroup = groupObject.Objectid;
            session.Usergroupname = groupObject.Name;
            // Rights are recomputed from the current group memberships, so a user removed from an
            // admin group loses the flag on reactivation.
            session.IsAdmin = allGrouIds.Contains(systemObject.Admingroup) ? 1 : 0;
            session.IsImportAdmin = allGrouIds.Contains(systemObject.Importgroup) ? 1 : 0;
            session.IsBatchDeletionAdmin = allGrouIds.Contains(systemObject.Deleteadmingroup) ? 1 : 0;
            session.IsWorkflowAdmin = allGrouIds.Contains(systemObject.Workflowadmingroup) ? 1 : 0;
            session.IsConstraintsAdmin = allGrouIds.Contains(systemObject.Constraintsadmingroup) ? 1 : 0;
            session.IsRightsAdmin = allGrouIds.Contains(systemObject.Rightsadmingroup) ? 1 : 0;
            session.IsWorkflowRolesAdmin = allGrouIds.Contains(systemObject.Workflowrolesadmingroup) ? 1 : 0;
            session.IsWorkflowMonitor = (Business.WorkflowConfiguration.GetAllowedWorkflowsDictionary(
                dvWorkflowRegistrationType.Monitor,
                userObject.Objectid,
                allGrouIds).Count > 0) ? 1 : 0;
            session.Sessionstate = (int)cyravik.Contract.Common.dvSessionState.Connected;
            // Unlike CreateSessionObject, which stores DateTime.MaxValue, an unlimited interval is
            // stored here as a null expiry.
            if (iam.GetSessionExpirationInterval() == TimeSpan.MaxValue)
                session.Expires = null;
            else
                session.Expires = DateTime.Now + iam.GetSessionExpirationInterval();
            session.LastConnect = DateTime.Now;
            // iam is also required on this path; the disconnection interval comes straight from
            // the module.
            session.DisconnectionInterval = iam.GetSessionDisconnectionInterval();

            session.Workflowuserstatus = (int)wus;

            // refresh cached usersessions object
            string sKey = ConstValues.CACHEITEM_USERSESSION(Guid.Parse(session.Sessionguid));
            // Removing both cache entries makes the next RefreshSession miss the cache and reload
            // the updated row and its group list.
            if (Helper.CacheHelper.Exists(sKey, "CACHEREGION_SECURITY"))
                Helper.CacheHelper.Remove(sKey, "CACHEREGION_SECURITY");
            sKey = ConstValues.GetCacheKeyForSecuredContentPrivateKey(session.User);
            if (Helper.CacheHelper.Exists(sKey, "CACHEREGION_SECUREDCONTENT"))
                Helper.CacheHelper.Remove(sKey, "CACHEREGION_SECUREDCONTENT");

            // update database
            Session.Update(session);
            // Flushing writes the changes immediately so queries issued later in the same login
            // see the updated row.
            Session.Flush();
            return session;
        }

        /// <summary>
        /// Löscht die vorhandene Session
        /// </summary>
        /// <param name="guid">Guid der Session</param>
        /// <remarks>Akitive + abhängige Sessionzustände werden gelöscht</remarks>
        internal void DeleteSession(Guid guid)
        {            
            // The static lock serializes deletions with RefreshSession in all instances. It is
            // re-entered when RefreshSession disconnects a session, which the C# lock allows on
            // the same thread.
            lock (_lockObject)
            {
                var currentSession = GetActiveSession(guid);
                // Deletes every stored session (in any state) sharing the current session's login
                // name, session type and system, not just the one with this GUID. For example, an
                // old Disconnected row of the same client type is removed too.
                var sessions = Session.CreateCriteria<Usersessions>()
                    .Add(Restrictions.Eq("Userloginname", currentSession.Userloginname))
                    .Add(Restrictions.Eq("Sessiontype", currentSession.Sessiontype))                    
                    .Add(Restrictions.Eq("Systemreference", currentSession.Systemreference))
                    .List<Usersessions>();
                // Each deleted row gets its own cache entries removed, keyed by that row's GUID
                // and user.
                foreach (var session in sessions)
                {
                    Session.Delete(session);

                    // remove from session cache
                    string sKey = ConstValues.CACHEITEM_USERSESSION(Guid.Parse(session.Sessionguid));
                    if (Helper.CacheHelper.Exists(sKey, "CACHEREGION_SECURITY"))
                        Helper.CacheHelper.Remove(sKey, "CACHEREGION_SECURITY");
                    sKey = ConstValues.GetCacheKeyForSecuredContentPrivateKey(session.User);
                    if (Helper.CacheHelper.Exists(sKey, "CACHEREGION_SECUREDCONTENT"))
                        Helper.CacheHelper.Remove(sKey, "CACHEREGION_SECUREDCONTENT");
                }
            }
        }

        /// <summary>
        /// Entfernt die Usersessions Instanz mit der übergebenen Id aus der Datenbank
        /// </summary>
        /// <param name="sessionId"></param>
        internal void DeleteSession(int sessionId)
        {
            lock (_lockObject)
            {
                // Deletes the row by primary key and clears its caches; DisconnectSession and
                // RemoveAllSessionsForUser route through here.
                Usersessions oUs = Session.Get<Usersessions>(sessionId);
                Session.Delete(oUs);

                // The cache key is derived from the row's Sessionguid after the Delete call, which
                // works because the loaded object is still in memory.
                string sKey = ConstValues.CACHEITEM_USERSESSION(Guid.Parse(oUs.Sessionguid));
                if (Helper.CacheHelper.Exists(sKey, "CACHEREGION_SECURITY"))
                    Helper.CacheHelper.Remove(sKey, "CACHEREGION_SECURITY");
                sKey = ConstValues.GetCacheKeyForSecuredContentPrivateKey(oUs.User);
                if (Helper.CacheHelper.Exists(sKey, "CACHEREGION_SECUREDCONTENT"))
                    Helper.CacheHelper.Remove(sKey, "CACHEREGION_SECUREDCONTENT");
            }
        }

        /// <summary>
        /// Sets a usersession to inactive
        /// </summary>
        /// <param name="guid"></param>
        internal void DisconnectSession(Guid guid)
        {
            // Looks up only Connected sessions, so disconnecting an unknown or already
            // disconnected GUID leaves oUs null.
            Usersessions oUs = GetActiveSession(guid);
            DisconnectSession(oUs.Sessionid);
        }

        /// <summary>
        /// Sets a usersession to inactive
        /// </summary>
        /// <param name="sessionId"></param>
        internal void DisconnectSession(int sessionId)
        {
            // Cache entries are cleared first in both outcomes, so a disconnected session can no
            // longer be served from the cache.
            Usersessions oUs = Session.Get<Usersessions>(sessionId);

            string sKey = ConstValues.CACHEITEM_USERSESSION(Guid.Parse(oUs.Sessionguid));
            if (Helper.CacheHelper.Exists(sKey, "CACHEREGION_SECURITY"))
                Helper.CacheHelper.Remove(sKey, "CACHEREGION_SECURITY");
            sKey = ConstValues.GetCacheKeyForSecuredContentPrivateKey(oUs.User);
            if (Helper.CacheHelper.Exists(sKey, "CACHEREGION_SECUREDCONTENT"))
                Helper.CacheHelper.Remove(sKey, "CACHEREGION_SECUREDCONTENT");

            // A session without a reactivation token cannot be resumed later, so its row is
            // deleted rather than kept in the Disconnected state.
            if(string.IsNullOrEmpty(oUs.ReactivationToken))
                // if no reactivation token Session can be discarded
                DeleteSession(sessionId);
            else
            {
                // Rows with a token are kept as Disconnected so GetReactivatableSession can find
                // and reuse them.
                oUs.Sessionstate = (int)cyravik.Contract.Common.dvSessionState.Disconnected;
                oUs.LastDisconnect = DateTime.Now;
                Session.Update(oUs);
            }
                
        }


        /// <summary>
        /// Gibt eine Liste aller aktiven Usersessions eines Systems zurück, die Import-Admin-Rechte haben.
        /// </summary>
        /// <param name="systemReference">Id des Systems</param>
        /// <returns>Liste aller aktiven Import-Admin-Usersessions</returns>
        internal IList<Usersessions> GetActiveImportAdminSessions(int systemReference)
        {
            

            // Filters on the IsImportAdmin flag stored at session creation or update, so rights
            // changed since then are only reflected after an update of the session.
            ICriteria criteria = Session.CreateCriteria<Usersessions>()
                                        .Add(Restrictions.Eq("Systemreference", systemReference))                                        
                                        .Add(Restrictions.Eq("Sessionstate", (int)cyravik.Contract.Common.dvSessionState.Connected))
                                        .Add(Restrictions.Eq("IsImportAdmin", 1));


            IList<Usersessions> data = criteria.List<Usersessions>();

            return data;
        }
        


        /// <summary>
        /// Gibt eine Liste aller aktiven Usersessions zurück, bei denen der übergebene User
        /// Owner der Session ist. Optional wird nach SessionType gefiltert.
        /// </summary>
        /// <param name="user">User-Object</param>
        /// <param name="sessionType">Optionaler SessionType</param>
        /// <returns>Liste aller aktiven Usersessions mit User als Owner</returns>
        internal IList<Usersessions> GetActiveSessionsForUser(Objects user, int? sessionType=null)
        {
            // Only Connected rows count. Passing sessionType narrows to one client type, which
            // ConnectSession uses to find sessions of the same type.
            ICriteria criteria = Session.CreateCriteria<Usersessions>()
                                        .Add(Restrictions.Eq("User", user.Objectid))
                                        .Add(Restrictions.Eq("Sessionstate", (int)cyravik.Contract.Common.dvSessionState.Connected));
            // A null sessionType returns connected sessions of every type, as
            // SessionTypeCombinationAllowsLogin needs.
            if (sessionType.HasValue)
            {
                criteria.Add(Restrictions.Eq("Sessiontype", sessionType.Value));
            }
            IList<Usersessions> data = criteria.List<Usersessions>();
            return data;
        }

        /// <summary>
        /// Löscht alle usersessions für einen bestimmten Benutzer. User: GoneUser.
        /// </summary>
        /// <param name="user"></param>
        internal void RemoveAllSessionsForUser(Objects user)
        {
            // remove data from db
            IList<Usersessions> userSessions = Session.CreateCriteria<Usersessions>()
                                        .Add(Restrictions.Eq("User", user.Objectid))
                                        .List<Usersessions>();
            // Deletes rows in any state via DeleteSession(int) so each row's cache entries are
            // cleared as well.
            foreach (Usersessions session in userSessions)
            {
                DeleteSession(session.Sessionid);
            }
            
        }

        /// <summary>
        /// Returns all sessions for a given AuthenticationModuleConfiguration
        /// </summary>
        /// <param name="authenticationModuleConfiguration"></param>
        /// <returns></returns>
        internal IList<Usersessions> GetSessionsForAuthenticationModuleConfiguration(int authenticationModuleConfiguration)
        {
            // Returns rows in any session state that reference the given authentication module
            // configuration id.
            IList<Usersessions> userSessions = Session.CreateCriteria<Usersessions>()
                                        .Add(Restrictions.Eq("AuthenticationModuleConfigurationId", authenticationModuleConfiguration))
                                        .List<Usersessions>();

            return userSessions;
        }

        /// <summary>
        /// Funktion zum Updaten der Lastactivity für bestehende Session. (kein Heartbeat)
        /// </summary>
        /// <param name="guid">Guid der Session, die aktualisiert werden soll</param>
        internal  Usersessions RefreshSession(Guid guid)
        {
            // Delegates with no culture, so the cached or stored UiCulture stays unchanged.
            return RefreshSession(guid, null);
        }
        internal cyravik.Data.Dal.Usersessions RefreshSession(System.Guid guid, string uiCulture)
        {
            // first update cache for this session
            string sKey =ConstValues.CACHEITEM_USERSESSION(guid);
            // The session stays null when the GUID has no Connected row, and null is what the
            // caller receives.
            Usersessions session = null;

            // The same static lock as the delete methods, so a session cannot be loaded into the
            // cache while it is being deleted.
            lock (_lockObject)
            {
                // On a cache hit none of the validity checks below run again; they only run when
                // the entry is missing or has been evicted.
                session = Helper.CacheHelper.Get<Usersessions>(sKey, "CACHEREGION_SECURITY");
                // Cache miss: load from the database, validate, enrich and store the session in
                // the cache.
                if (session == null)
                {
                    // wenn session nicht im cache ist, getactivesession ausführen, session um daten erweitern und
                    // in cache speichern
                    session = GetActiveSession(guid);

                    if (session != null)
                    {
                        // On this path the culture is applied without checking it against the
                        // known cultures, unlike the cache-hit path.
                        if (!string.IsNullOrEmpty(uiCulture))
                            session.UiCulture = uiCulture;

                        // Just to be sure to check for valid authentication module AFTER geting the session object but 
                        // before auto disconnect measures.
                        int amcId = session.AuthenticationModuleConfigurationId;

                        // Check for valid authenticationsModule
                        if (!Business.AuthenticationModuleManagement.AllAuthenticationModuleConfigurations.Exists(amc => amc.Isactive == (int)cyravik.Contract.Common.OptionalBoolean.True && amc.Configurationid == amcId))
                        {
                            // A session whose authentication module configuration is no longer
                            // active is disconnected, so it is deleted or marked Disconnected
                            // depending on its reactivation token.
                            DisconnectSession(session.Sessionid);
                            return null;
                        }

                        // Check for correct executioncontext (only for ApiAuthenticationModule)
                        if (StaticObjects.AuthenticationModulePluginInstances != null &&
                            StaticObjects.AuthenticationModulePluginInstances.ContainsKey(amcId))
                        {
                            // Only ApiAuthenticationModulePlugin instances change the execution
                            // context; other plugin types leave it as stored.
                            IAuthenticationModule plugin = StaticObjects.AuthenticationModulePluginInstances[amcId];
                            // An exact type comparison is used, so a subclass of
                            // ApiAuthenticationModulePlugin does not take this branch.
                            if (plugin.GetType() == typeof(ApiAuthenticationModulePlugin))
                            {
                                ApiAuthenticationModulePlugin am = (ApiAuthenticationModulePlugin)plugin;
                                if (am.UseDvImportContext)
                                    session.CurrentExecutionContext = ExecutionContext.DvImportContext;
                                else
                                    session.CurrentExecutionContext = ExecutionContext.UserContext;
                            }
                        }
                        else
                        {
                            // Reached when no plugin instance is registered for the configuration
                            // id, for any module type; the session is then disconnected.
                            DisconnectSession(session.Sessionid);
                            return null;
                        }
                        // check allowance for system (reachable?)
                        Registeredsystems systemObject = Business.RegisteredSystemsManagement.RegisteredSystemsList[session.Systemreference];
                        // Sessions of a system that became Disabled or Deactivated are
                        // disconnected on the next uncached refresh.
                        if (systemObject.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled
                            || systemObject.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                        {
                            DisconnectSession(session.Sessionid);
                            return null;
                        }


                        // Lastactivity is updated only on a cache miss, so with a warm cache it
                        // reflects the last reload rather than the last request.
                        session.Lastactivity = DateTime.Now;
                        // update group information for user -> user could have changed group
                        Objects userObject = Session.Get<Objects>(session.User);
                        // A Parentobject of 0 or less keeps the stored group; otherwise the
                        // current parent replaces it so group moves take effect.
                        if (userObject.Parentobject > 0)
                        {
                            Objects groupObject = Session.Get<Objects>(userObject.Parentobject);
                            session.Usergroup = groupObject.Objectid;
                            session.Usergroupname = groupObject.Name;
                        }
                        // Update runs before AllUserAndGroupIds is rebuilt; that list is then
                        // filled on the in-memory object that is cached.
                        Session.Update(session);

                        // Update all related groups of the session
                        session.AllUserAndGroupIds = new List<int>();
                        // The list mirrors GetAllGroupAndUserIdsForObject but uses the group just
                        // refreshed from the session rather than reading the user's parent again.
                        session.AllUserAndGroupIds.Add(session.User); // used as group later-on
                        session.AllUserAndGroupIds.Add(session.Usergroup);
                        int[] sessionRelations = Business.ObjectRelations.GetRelatingObjectIds(session.User);
                        if (sessionRelations != null && sessionRelations.Length > 0)
                            session.AllUserAndGroupIds.AddRange(sessionRelations);

                        // The cached object carries the recomputed group list and execution
                        // context that later cache hits return unchanged.
                        Helper.CacheHelper.Set(sKey, session, ConstValues.UsersessionCacheItemPolicy, "CACHEREGION_SECURITY");
                    }
                }
                else
                {
                    // Handle update of Ui Culture on an already valid session.
                    if (!string.IsNullOrEmpty(uiCulture))
                    {
                        // add special test to not update everytime
                        if (!session.CurrentUICultureInfo.Name.EqualsIgnoreCase(uiCulture))
                        {
                            // Check if culture exists
                            bool hasCulture = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures).Any(culture => string.Equals(culture.Name, uiCulture, StringComparison.CurrentCultureIgnoreCase));

                            // Only a culture name known to .NET is stored, compared
                            // case-insensitively, so an unknown name leaves the session culture
                            // unchanged.
                            if (hasCulture)
                            {
                                session.UiCulture = uiCulture;
                                this.Session.Update(session);
                            }
                        }
                    }
                }

                // Returned inside the lock; the early returns above yield null after disconnecting
                // an invalid session.
                return session;
            }
            
        }

        /// <summary>
        /// Liefert ein Usersessions-Objekt.
        /// Liefert null falls keine Session mit übergebenem Schlüssel gefunden wird
        /// </summary>
        /// <param name="guid">GUID der Session.</param>
        /// <returns></returns>
        internal Usersessions GetActiveSession(Guid guid)
        {
            // Get the session.
            Usersessions oSession = Session.CreateCriteria<Usersessions>()
                .Add(Restrictions.Eq("Sessionguid", guid.ToString()))
                .Add(Restrictions.Eq("Sessionstate", (int)cyravik.Contract.Common.dvSessionState.Connected))
                .UniqueResult<Usersessions>();

            // Null when no Connected row has this GUID; NHibernate's UniqueResult throws if more
            // than one row matches.
            return oSession;
        }

        /// <summary>
        /// Liefert eine Session die wieder aktiviert werden soll.
        /// Anhand des ReactivationTokens kann erkannt werden das die Session vom Client
        /// reaktiviert werden soll (Wake-Up des Arbeitsplatzes)
        ///     
        /// </summary>
        /// <remarks>
        /// Sessions müssen wieder aktiviert werden wenn der Arbeitsplatzrechner aus dem Standby geweckt wird.
        /// SessionGuid die in der UserSession gespeichert wird verfällt, sofern der Arbeitsplatzrechner
        /// länger als Timout Zeit im Standby verbleibt.
        /// Zur Erkennung der Wiederholten Verwendung von schon einmal vergebenen Tokens wird bei jeder Tokenvergabe
        /// der TokenCounter um 1 erhöht.
        /// Es gilt: Token nur dann gültig wenn Guid und TokenCounter übereinstimmen.
        /// Hinweis: Der abgelaufene Token kann nicht alleine anhand Systemreference und Usernameanhand gefiltert werden,
        /// da evtl. der Authenticationmodule geändert wurde !
        /// </remarks>
        /// <param name="reactivationToken">Reaktivierungstoken (Stanby/Elog)</param>
        /// <returns></returns>
        internal Usersessions GetReactivatableSession(string reactivationToken)
        {
            
            // Get the session
            Usersessions oSession = Session.CreateCriteria<Usersessions>()
                .Add(Restrictions.Eq("ReactivationToken", reactivationToken))
                .UniqueResult<Usersessions>();

            // Matches by token only, in any session state; more than one row with the same token
            // makes UniqueResult throw.
            return oSession;
        }

        /// <summary>
        /// Connects a Session to a specific User object.
        /// </summary>
        /// <param name="objUser">User Object to connect Session to</param>
        /// <param name="objGroup">Group Object of User (please provide if function is called multiple times)</param>
        /// <param name="reaktivationToken">Optional: Reactivation Token in case of reactivating a session.</param>
        /// <param name="amc">Authentication Module Configuration Object</param>
        /// <returns>A Session Object that identifies the new session.</returns>
        internal Usersessions ConnectSession(Objects objUser,
                                                    Objects objGroup,
                                                    string reaktivationToken,
                                                    AuthenticationInformation ai,
                                                    Authenticationmoduleconfiguration amc,
                                                    IAuthenticationModule iam)
        {

            // sessionToConnect holds a connected session found by GUID or an old session found by
            // token. The two flags record which lookup succeeded and choose among refresh,
            // update-in-place and create below.
            Usersessions sessionToConnect = null;
            Usersessions newSession = null;
            bool isAlreadyAConnectedSave = false;
            bool isAnOldReconnectableSession = false;
            
            // search for already connected Session based on provided sessionguid
            if (ai.SessionGuid != Guid.Empty)
            {
                // An already connected session with this GUID makes the call a reconnect that
                // skips the license checks.
                sessionToConnect = GetActiveSession(ai.SessionGuid);
                isAlreadyAConnectedSave = sessionToConnect != null;
            }

            // search for existing old session that is reactivatable
            if (sessionToConnect == null && !string.IsNullOrEmpty(reaktivationToken))
            {
                // Token lookup happens only if the GUID did not resolve, so a live GUID always
                // takes precedence over a token.
                sessionToConnect = GetReactivatableSession(reaktivationToken);
                isAnOldReconnectableSession = sessionToConnect != null;
            }

            // Other connected sessions of the same user and client type are the conflict
            // candidates; other client types never block here.
            IList<Usersessions> activeSessions = GetActiveSessionsForUser(objUser, ai.SessionType);
            // The session being resumed must not count as a conflicting session for itself.
            if (sessionToConnect != null)
            {
                // remove own session from active session list
                activeSessions = activeSessions.Where(x => x.Sessionid != sessionToConnect.Sessionid).ToList();
            }

            // find out if other sessions are still active for user - and if a session could be connected
            if (activeSessions != null && activeSessions.Count > 0)
            {
                // Logout-Methode des Präexistenten Benutzers (Returnmethode DVLogoutUserResult)

                if (ai.LogoutExistingSession)
                {
                    // disconnect active sessions
                    if (!StaticObjects.Restrictions.ContainsKey("AllowMultipleSessions")) // ist Feature-Spezifisch
                    {
                        // Conflicting sessions are disconnected only when the
                        // "AllowMultipleSessions" restriction is absent. With it present they stay
                        // connected and the login continues.
                        foreach (var session in activeSessions)
                            DisconnectSession(session.Sessionid);
                        // Flushing makes the disconnects visible to the license count queries that
                        // follow.
                        Session.Flush();
                    }
                }
                else
                {
                    // Throw exception "exists already connection"
                    var locMsgText = Helper.LocalizedMessageHelper.GetMessage(new Usersessions { UiCulture = ai.UiCulture }, "UserLogin",
                        "UserLogin_ExistingSessionFoundException", new object[] { objUser.Name });
                    // Without LogoutExistingSession, any other connected session of the same type
                    // aborts the login before any license check or session change.
                    throw new ExistingSessionFoundException(objUser.Name, locMsgText);
                }
            }

            // check for licensed sessions  -> but not for AuthenticationType.SameUser with different SessionType
            WorkflowUserStatus wus = WorkflowUserStatus.None;
            // Resuming a live session neither consumes an extra license nor recomputes the
            // workflow status, so wus stays None on that path.
            if (!isAlreadyAConnectedSave) // reconnect checks
            { 
                CheckIfLicenseAllowsLogin(objUser, objGroup, ai);
                wus = GetWorkflowUserStatus(objUser, objGroup, ai);
            }

            if (isAlreadyAConnectedSave)
            {
                // A live session is just refreshed from cache or database; amc, iam and ai are not
                // applied to it.
                newSession = RefreshSession(Guid.Parse(sessionToConnect.Sessionguid));                
            }
            else if (isAnOldReconnectableSession)
            {
                // The reactivated row is reused in place, so its Sessionid and Sessionguid
                // survive. UpdateSessionObject rejects it if the client type or module
                // configuration changed.
                newSession = sessionToConnect;
                newSession = UpdateSessionObject(newSession, objUser, objGroup, ai, amc, iam, wus);
                EventLogger.LogEvent(this.Session, objUser, 0, null, string.Format("Reactivation from {0}", ai.CallingIpAddress), newSession, dvEvent.UserLogin);
            }
            else if (!isAnOldReconnectableSession && !isAlreadyAConnectedSave)
            {
                // Neither lookup found a session, so a fresh row with a new GUID is saved and the
                // login is logged as an event.
                newSession = CreateSession(objUser, objGroup, ai, amc, iam, wus);
                EventLogger.LogEvent(this.Session, objUser, 0, null, string.Format("Login from {0}", ai.CallingIpAddress), newSession, dvEvent.UserLogin);
            }
           
            return newSession;
        }


        /// <summary>
        /// Counts connected sessions across every system by passing no system filter.
        /// </summary>
        private int GetLicensesUsedByAllSystems()
        {
            return this.GetLicensesUsedBySystem(null);
        }

        /// <summary>
        /// Gibt den aktuellen benutzten Lizenzstatus zurück
        /// </summary>
        /// <param name="systemId">Optionaler Filter der TOmandant Id.</param>
        /// <returns></returns>
        public int GetLicensesUsedBySystem(int? systemId = null)
        {
            // Without the combination restriction, each connected session counts as one license.
            int iUsedLicenses;

            // Ermittle benutze Lizenzen vorhandener Sessions
            ICriteria criteria = Session.CreateCriteria<Usersessions>()
                .Add(Restrictions.Eq("Sessionstate", (int)(cyravik.Contract.Common.dvSessionState.Connected)));

                    
            // A null systemId counts connected sessions of all systems.
            if (systemId.HasValue)
                criteria.Add(Restrictions.Eq("Systemreference", systemId));

            IList<Usersessions> data = criteria.List<Usersessions>();
            iUsedLicenses = data.Count();

            // With the "AllowedClientTypeCombinationsForSingleSession" restriction, licenses are
            // counted per user as the number of session pairs from GetLicensesUsedByUser.
            if (StaticObjects.Restrictions.ContainsKey("AllowedClientTypeCombinationsForSingleSession"))
            {
                iUsedLicenses = 0;
                var q = data.GroupBy(us => us.User)
                    .Select(tmpGroup=>tmpGroup);
                foreach (var group in q)
                {
                 
                    // Each group holds all connected sessions of one user id.
                    iUsedLicenses += GetLicensesUsedByUser(group.ToList());
                }
            }

            return iUsedLicenses;
        }

        /// <summary>
        /// Counts one license per pair of a main session type with an allowed sub type. Sessions
        /// that cannot be paired each take a license of their own.
        /// </summary>
        private int GetLicensesUsedByUser(List<Usersessions> sessions)
        {
            int licenses = 0;
            if (StaticObjects.Restrictions.ContainsKey("AllowedClientTypeCombinationsForSingleSession"))
            {
                // If parsing the restriction fails or yields nothing, no pairs are built and this
                // user counts as 0 licenses.
                Dictionary<int,List<int>> allowedCombinations = GetAllowedSessionTypeCombinationsFromRestriction();
                List<SessionPair> sessionPairs = new List<SessionPair>();
                if (allowedCombinations!=null)
                {
                    foreach (Usersessions us in sessions)
                    {
                        bool found = false;

                        // Main type: fill an existing pair that holds only a matching sub session,
                        // otherwise open a new pair. With combination {1:[2]} and sessions of
                        // types 1, 2, 2, the first 1 opens (1,-), the first 2 fills it to (1,2)
                        // and the second 2 opens (-,2), giving 2 licenses.
                        if (allowedCombinations.ContainsKey(us.Sessiontype))
                        {
                            List<int> allowed = allowedCombinations[us.Sessiontype];
                            for (int s=0; s<sessionPairs.Count; s++)
                            {
                                SessionPair pair = sessionPairs[s];
                                // The pair must still lack a main session, so a pair already
                                // complete is never joined a second time.
                                if (pair.SubSession != null && allowed.Contains(pair.SubSession.Sessiontype) && pair.MainSession == null)
                                {
                                    pair.MainSession = us;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                                sessionPairs.Add(new SessionPair() { MainSession = us, SubSession = null });
                        }
                        else if (allowedCombinations.Values.ToList().Exists(v => v.Contains(us.Sessiontype)))
                        {
                            // searchFor keeps only the combinations whose sub list contains this
                            // session's type, keyed by the main types it may pair with.
                            var searchFor
                                = allowedCombinations.Where(c => c.Value.Contains(us.Sessiontype))
                                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                            for (int s = 0; s < sessionPairs.Count; s++)
                            {
                                SessionPair pair = sessionPairs[s];
                                  // A sub session joins the first pair that has a compatible main
                                  // session and no sub yet.
                                  if (pair.MainSession != null
                                    && pair.SubSession == null
                                    && searchFor.ContainsKey(pair.MainSession.Sessiontype))
                                { 
                                    pair.SubSession = us;
                                    found = true;
                                    break;
                                }
                            }
                            // No open compatible main was found, so the sub session occupies its
                            // own pair until a later main type fills it.
                            if (!found)
                                sessionPairs.Add(new SessionPair() { MainSession = null, SubSession = us });
                        }
                        else
                        {
                            // Types that appear in no combination never pair and always take one
                            // license each.
                            sessionPairs.Add(new SessionPair() { MainSession = us, SubSession = null });
                        }
                    }
                }
                // The number of pairs is the license count for this user.
                licenses = sessionPairs.Count();
            }
            else
            {
                // The restriction is absent here, so every session of the user counts.
                licenses = sessions.Count();
            }
            return licenses;
        }


        /// <summary>
        /// Decides whether a login over the license limit is still allowed because the new session
        /// would complete an existing main/sub pair. Without the restriction, or if parsing yields
        /// null, it returns false.
        /// </summary>
        private  bool SessionTypeCombinationAllowsLogin(Objects userObject , AuthenticationInformation ai)
        {
            bool result = false;
            int local_Sessiontype = ai.SessionType;

            // is a session allowed for a specific combination of sessiontypes (eg. with only one wfapplet session)?
            if (StaticObjects.Restrictions.ContainsKey("AllowedClientTypeCombinationsForSingleSession"))
            {
                // All connected sessions of the user are examined, regardless of their type.
                Dictionary<int, List<int>> allowedCombinations = GetAllowedSessionTypeCombinationsFromRestriction();
                List<Usersessions> activeSessions = GetActiveSessionsForUser(userObject).ToList();
                List<int> sessionTypes = activeSessions.Select(us => us.Sessiontype).Distinct().ToList();
                if (allowedCombinations != null)
                {
                    // foreach = each allowed combination type check the existing sessions
                    foreach (KeyValuePair<int, List<int>> combination in allowedCombinations)
                    {
                        // For each combination, main counts sessions of the key type and sub
                        // counts sessions whose type is in its sub list.
                        int mainTypes = activeSessions.Where(us => us.Sessiontype == combination.Key).Count();
                        int subTypes = activeSessions.Where(us => combination.Value.Contains(us.Sessiontype)).Count();

                        // More subs than mains means a sub waits for a partner, so a new main-type
                        // session is allowed. With {1:[2]} and one type-2 session, a type-1 login
                        // passes.
                        if (mainTypes < subTypes)
                        {
                            result |= ai.SessionType == combination.Key;
                            
                        }


                        else if (mainTypes > subTypes)
                        {
                            // More mains than subs allows a new sub-type session. With equal
                            // counts this combination grants nothing, and any one combination
                            // allowing it makes the result true.
                            result |= combination.Value.Contains(ai.SessionType);
                        }
                    }
                }
            }
            return result;
        }

        


        /// <summary>
        /// Returns the smaller of the all-systems limit and the system's "MaxConcurrentUsers"
        /// server setting. For example, 50 overall and a setting of "10" give 10.
        /// </summary>
        private int GetMaxConcurrentUsersForSystem(int systemId)
        {
            IList<Serversettings> serverSettings = Business.ServerSettings.GetServerSettings(
                "MaxConcurrentUsers", systemId);
            // check max session count for system and all systems
            int licensesTotal = GetMaxConcurrentUsersForAllSystems();
            // The setting is used only when exactly one entry exists; with none the all-systems
            // limit applies unchanged.
            if (serverSettings.Count == 1)
            {
                // Server settings for current system
                try
                {
                    // The setting can only lower the limit; a value above the license limit is
                    // capped by Math.Min.
                    licensesTotal = Math.Min(licensesTotal, int.Parse(serverSettings[0].Settingtext));
                }
                catch (Exception e)
                {
                    // A non-numeric setting is ignored after calling aku.Warn, keeping the
                    // all-systems limit.
                    aku.Warn("Could not read server setting MaxConcurrentUsers for system [" + systemId + "]",e);
                }

            }
            else if (serverSettings.Count > 1)
            {
                // Error
                aku.Warn("Found more than one serversetting for MaxConcurrentUsers for system [" + systemId + "]. Using value from Licensecheck.");
            }

            // With several entries for the setting, aku.Warn is called and the all-systems limit
            // is kept.
            return licensesTotal;
        }


        /// <summary>
        /// Starts from LicenseChecker.MaxConcurrentUsers and lowers it to the
        /// Server/Restrictions/MaxConcurrentUsersAllowed configuration value when that value exists
        /// and parses.
        /// </summary>
        public  int GetMaxConcurrentUsersForAllSystems()
        {
            string category = "Server";
            string grouppath = "Restrictions";
            string name = "MaxConcurrentUsersAllowed";
            int maxLicenses = LicenseChecker.MaxConcurrentUsers;
            try
            {

       
              // The configuration can only reduce the licensed maximum, never raise it.
              if (  Business.Configuration.ConfigurationValueExists(category, grouppath, name))
              {
                  int tmpMax = int.Parse(Business.Configuration.GetPlainConfigurationValue(category, grouppath,name,true));
                  maxLicenses = Math.Min(maxLicenses, tmpMax);
            }
            }
            catch (Exception e)
            {
                // A read or parse failure keeps the licensed maximum after calling aku.Warn.
                aku.Warn($"Fehler bei Lesen von Konfiguration {category}->{grouppath}->{name}. Es wird der Wert aus dem lizenzcheck verwendet",e);
            }

            return maxLicenses;
        }


        /// <summary>
        /// Runs two checks in order, global and then per system, and throws LoginRejectedException
        /// when a limit is reached. The same pairing exception applies to both. With 50 used of 50
        /// total, a login is rejected unless SessionTypeCombinationAllowsLogin returns true.
        /// </summary>
        private void CheckIfLicenseAllowsLogin(Objects userObject, Objects groupObject, AuthenticationInformation ai)
        {
            // The global limit is compared first, so an exhausted global pool is reported even if
            // the user's system still has room.
            int licensesUsedByAllSystems = GetLicensesUsedByAllSystems();
            int licensesTotal = GetMaxConcurrentUsersForAllSystems();

            // Check if license allows login

            if (licensesUsedByAllSystems >= licensesTotal
                && !SessionTypeCombinationAllowsLogin(userObject,ai))
            {
                // oSession needed for UiCulture of LocalizedMessageHelper
                Usersessions oSession = new Usersessions()
                {
                    UiCulture = ai.UiCulture,
                    User = userObject.Objectid,
                    Userloginname = userObject.Name,
                    Useremail = userObject.Mailfrom,
                    Usergroup = groupObject.Objectid,
                    Usergroupname = groupObject.Name,
                    Systemreference = userObject.Systemreference,
                    Hostip = ai.CallingIpAddress
                };

                // Throw exception "too many sessions" / "no licenses available"
                var locMsgText = Helper.LocalizedMessageHelper.GetMessage(oSession, "CreateSession",
                    "CreateSession_LoginRejectedException_TooManySessions", new object[] { oSession.Userloginname, oSession.User, licensesTotal });
                // The temporary Usersessions is never saved; it only carries the culture and user
                // data needed by the localized message.
                throw new LoginRejectedException(oSession.Userloginname, locMsgText);
            }

            // Per-system usage and limit use the same pairing rules and are compared with >=
            // again.
            int licensesUsed = GetLicensesUsedBySystem(userObject.Systemreference);
            int licensesTotalForSystem = GetMaxConcurrentUsersForSystem(userObject.Systemreference);
            // Equal usage and limit already rejects, so a system limit of 10 allows at most 10
            // counted licenses.
            if (licensesUsed >= licensesTotalForSystem 
                && !SessionTypeCombinationAllowsLogin(userObject, ai))
            {
                // oSession needed for UiCulture of LocalizedMessageHelper
                Usersessions oSession = new Usersessions()
                {
                    UiCulture = ai.UiCulture,
                    User = userObject.Objectid,
                    Userloginname = userObject.Name,
                    Useremail = userObject.Mailfrom,
                    Usergroup = groupObject.Objectid,
                    Usergroupname = groupObject.Name,
                    Systemreference = userObject.Systemreference,
                    Hostip = ai.CallingIpAddress
                };

                // Throw exception "too many sessions in this system" / "no licenses available"
                var locMsgText = Helper.LocalizedMessageHelper.GetMessage(oSession, "CreateSession",
                    "CreateSession_LoginRejectedException_TooManySessionsForSystem", new object[] { oSession.Userloginname, oSession.User, licensesTotalForSystem });
                throw new LoginRejectedException(oSession.Userloginname, locMsgText);
            }


        }

        /// <summary>
        /// Parses the restriction value as ';'-separated entries of the form main-sub1,sub2. For
        /// example, "1-2,3;4-5" gives {1:[2,3], 4:[5]}. Returns null when the restriction is absent
        /// or empty.
        /// </summary>
        private Dictionary<int, List<int>> GetAllowedSessionTypeCombinationsFromRestriction()
        {
             Dictionary<int,List<int>> allowedCombinations = null;
            
            try
            {
                if (StaticObjects.Restrictions.ContainsKey("AllowedClientTypeCombinationsForSingleSession"))
                {
                    var combinations = StaticObjects.Restrictions["AllowedClientTypeCombinationsForSingleSession"].RestrictionValue;
                    // Entries are parsed in order into one dictionary; any failure stops parsing
                    // at that entry.
                    foreach(var combination in combinations.Split(';'))
                    {
                       // An entry without '-' or with a non-integer part throws, which the catch
                       // below turns into an aku.Error call.
                       int main = int.Parse(combination.Split('-')[0]);
                      List<int> sub = combination.Split('-')[1].Split(',').Select(x => int.Parse(x)).ToList<int>();
                        if (allowedCombinations == null)
                        {
                              allowedCombinations = new Dictionary<int, List<int>>();
                        }
                        // Dictionary.Add throws on a repeated main type, so a duplicate key also
                        // ends parsing at that entry.
                        allowedCombinations.Add(main, sub);
                    }


                }
            }
            catch (Exception e)
            {
                // After a failure, the combinations parsed before it are still returned, or null
                // if the first entry failed.
                aku.Error("ProductRestrictions.AllowedClientTypeCombinationsForSingleSession: Wrong session type combination", e);
            }

            return allowedCombinations;
        }

        /// <summary>
        /// The result is clamped at zero. For example, a limit of 10 with 12 used gives 0 rather
        /// than -2.
        /// </summary>
        internal int GetCurrentAvailableSessionCount(int systemreference)
        {
            var licensesUsedBySystem = GetLicensesUsedBySystem(systemreference);
            return Math.Max(0, this.GetMaxConcurrentUsersForSystem(systemreference) - licensesUsedBySystem); 
        }


        private WorkflowUserStatus GetWorkflowUserStatus(Objects userObject, Objects groupObject, AuthenticationInformation ai = null)
        {
            Objecttypedefinition objecttypedefinition = null;
            var workflowUserEnabled = false;

            // Any failure while resolving the WORKFLOWUSER attribute definition is swallowed, and
            // the user is then treated as not a workflow user.
            try
            {
                var objectType = Business.ObjectTypes.GetObjectType((int)dvObjectType.User);

                objecttypedefinition = Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(objectType,
                "WORKFLOWUSER", true);
            }
            catch { }

            // The user's ExA entry for that definition id holds the flag. A missing entry or null
            // value leaves it disabled, and Convert.ToBoolean decides otherwise.
            if (objecttypedefinition != null && userObject.ExA.ContainsKey(objecttypedefinition.Objecttypedefinitionid))
            {
                var objValue = userObject.ExA[objecttypedefinition.Objecttypedefinitionid].Value;
                if (objValue != null) workflowUserEnabled = Convert.ToBoolean(objValue);
            }

            // Users without the flag never consume a workflow license.
            if (!workflowUserEnabled) return WorkflowUserStatus.None;
            // Counts connected sessions already holding a licensed workflow status across all
            // systems.
            var currentUsed = Session.CreateCriteria<Usersessions>()
                .Add(Restrictions.Eq("Sessionstate", (int)cyravik.Contract.Common.dvSessionState.Connected))
                .Add(Restrictions.Eq("Workflowuserstatus", (int)WorkflowUserStatus.LicensedWorkflowUser))
                .SetProjection(Projections.Count("Sessionid")).UniqueResult<int>();

            // With a limit of 5, the sixth workflow user sees currentUsed 5 and gets
            // NotLicensedWorkflowUser.
            if (currentUsed < LicenseChecker.MaxConcurrentWorkflowUsers) return WorkflowUserStatus.LicensedWorkflowUser;
            aku.WarnFormat("No workflow license available for user {0} (ID:{1}). {2} workflow users already active", userObject.Name, userObject.Objectid, currentUsed);
            // The login is not rejected; the session is created with the unlicensed workflow
            // status after the warning.
            return WorkflowUserStatus.NotLicensedWorkflowUser;
        }

        /// <summary>
        /// Static, so the lock in DeleteSession and RefreshSession spans every instance of this
        /// class.
        /// </summary>
        private static readonly object _lockObject = new object();
    }
}
