/*
 * Admin service endpoints for authentication module configurations: list plugin types, read, save
 * and delete configurations, browse a configured module's external user directory, and import or
 * synchronise its users, plus a cache-based throttle for failed logins. Most endpoints create a
 * response, fill it inside a delegate passed to UnitOfWorkHelpers.RunBusiness (which supplies a
 * BusinessConnector at ReadUncommitted isolation), and return it. Live plugin instances are looked
 * up by configuration id in the shared StaticObjects.AuthenticationModulePluginInstances. For
 * failed logins, RaiseInvalidUserLoginException counts attempts under one cache key and writes a
 * short-lived block entry under another, and CheckUserLoginAndBlockOrPass rejects the user for as
 * long as that block entry exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.Runtime.Caching;

using ServiceStack;
using ServiceStack.Text;

using NHibernate;

using cyravik.Contract.Operations.AuthenticationModule;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Common;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.UserManagement;

using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;

using cyravik.Data.Dal;
using cyravik.Contract;
using Task = System.Threading.Tasks.Task;

namespace cyravik.Services.AuthenticationModule
{
    [NeedsAdminRights]
    public class Admin_GetAuthenticationUsermanagementPathService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetAuthenticationUsermanagementPath request)
        {
            // GET is routed through the POST handler, so both verbs return the same response.
            return this.Post(request);
        }

        public object Post(Admin_GetAuthenticationUsermanagementPath request)
        {
            Admin_GetAuthenticationUsermanagementPathResponse response = new Admin_GetAuthenticationUsermanagementPathResponse();
            try
            {
                // Any exception in this block, whether from the lookup by configuration id or from
                // the plugin call, is replaced by the InvalidAuthenticationConfigurationException
                // thrown below.
                IAuthenticationModule authModule = StaticObjects.AuthenticationModulePluginInstances[request.AuthenticationConfigurationId];
                response.ResultList = authModule.GetUsermanagementPaths(request.Path);
            }
            catch (Exception ex)
            {
                // The localized message is filled with the configuration id and the requested
                // path.
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "Admin_GetAuthenticationUsermanagementPath", "AuthenticationUsermanagementPath_InvalidOperationException", new object[] { request.AuthenticationConfigurationId, request.Path });
                throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
            }
            return response;
        }
    }

    [NeedsAdminRights]
    public class Admin_DeleteAuthenticationModuleService : dvBaseSessionSecuredService
    {
        public object Post(Admin_DeleteAuthenticationModule request)
        {
            Admin_DeleteAuthenticationModuleResponse response = new Admin_DeleteAuthenticationModuleResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, delegate(ISession _session, BusinessConnector _business)
            {
                // Whatever checks the delete makes belong to AuthenticationModuleManagement; this
                // endpoint only passes the id through.
                _business.AuthenticationModuleManagement.DeleteAuthenticationModuleConfiguration(request.AuthenticationModuleConfigurationId);
              
            }, IsolationLevel.ReadUncommitted);
            
            // No field of the response is set, so a reply without an exception is the only sign
            // the delete went through.
            return response;
        }
    }

    [NeedsAdminRights]
    public class Admin_GetAuthenticationUsermanagementListService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetAuthenticationUsermanagementList request)
        {
            return this.Post(request);
        }

        public object Post(Admin_GetAuthenticationUsermanagementList request)
        {
            Admin_GetAuthenticationUsermanagementListResponse response = new Admin_GetAuthenticationUsermanagementListResponse();
            try
            {
                IAuthenticationModule authModule = StaticObjects.AuthenticationModulePluginInstances[request.AuthenticationConfigurationId];
                // The plugin returns directory items for the given path, filtered by query term
                // and item type; these are then matched against locally registered users.
                response.ResultList = authModule.GetUsermanagementList(request.Path, request.QueryTerm, request.ItemType);

                IList<Objects> authAllUsers = null;
                UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, delegate(ISession _session, BusinessConnector _business)
                {
                    // Loads the local users registered with this configuration, passing 0 as the
                    // group argument; the list is used only for the matching loop below.
                    authAllUsers = _business.UserFunctions.GetUsersByGroupAndAuthenticationConfigurationId(0, request.AuthenticationConfigurationId);
                    _log.DebugFormat("Found {0} users who authenticate with {1}", authAllUsers.Count, request.AuthenticationConfigurationId);
                },IsolationLevel.ReadUncommitted);

                Objects found = null;
                bool debugMessageNotShown = true;
                // Each directory item gets the Objectid of its matching local user, or 0 when no
                // local user is registered for it.
                foreach (dvUsermanagementItem umItem in response.ResultList)
                {
                    // An item matches when Extmetadata equals its Id exactly (this includes both
                    // being null) or case-insensitively; the null-or-empty check keeps
                    // EqualsIgnoreCase off a missing value. Example: Extmetadata "ABC" and Id
                    // "abc" match through the second test.
                    found = authAllUsers.FirstOrDefault(au => au.Extmetadata == umItem.Id || 
                        (!String.IsNullOrEmpty(au.Extmetadata) && au.Extmetadata.EqualsIgnoreCase(umItem.Id)));
                    umItem.Objectid = found == null ? 0 : found.Objectid;
                    // debugMessageNotShown limits the debug output to the first item of the list,
                    // found or not.
                    if (debugMessageNotShown)
                    {
                        if (found != null)
                            _log.DebugFormat("User {3} {0},{1},{2} found in authentication registrations", umItem.Id, found.Extmetadata, umItem.Objectid, umItem.Name);
                        else
                            _log.DebugFormat("User {3} {0},{1},{2} not found in authentication registrations", umItem.Id, "n/a", umItem.Objectid, umItem.Name);
                        debugMessageNotShown = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "Admin_GetAuthenticationUsermanagementList", "AuthenticationUsermanagementList_InvalidOperationException", new object[] { request.AuthenticationConfigurationId, request.Path });
                // As in the path endpoint, every failure in this method, including the database
                // lookup, surfaces as this exception.
                throw new InvalidAuthenticationConfigurationException(this.ActiveUserSession.Userloginname, message);
            }
            return response;
        }
    }

    [NeedsAdminRights]
    public class Admin_SyncAuthenticationUsermanagementUserService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Returns at once with a count, while the actual fetch and write run on a background task
        /// that is not awaited, so nothing the synchronisation does or throws reaches this
        /// response.
        /// </summary>
        public object Post(Admin_SyncAuthenticationUsermanagementUser request)
        {            
            Admin_SyncAuthenticationUsermanagementUserResponse response = new Admin_SyncAuthenticationUsermanagementUserResponse();
                        
            // ANZAHL DER USER ERMITTELN
            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, delegate(ISession _session, BusinessConnector _business)
            {
                IList<Objects> dvUsers = _business.UserFunctions.GetUsersByGroupAndAuthenticationConfigurationId(0, request.AuthenticationConfigurationId);
                // SyncStartedCount is the number of local users registered with the configuration
                // before synchronisation, not the number the sync will process.
                response.SyncStartedCount = dvUsers.Count;
            }, IsolationLevel.ReadUncommitted);

            // DATENABRUF UND DATENSYNCHRON IN EINEN ASYNCHRONEN THREAD AUSLAGERN
            Task.Factory.StartNew(() =>
            {
                // The background work uses its own UnitOfWork built from BusinessContext instead
                // of the request's, and both RunBusiness calls below share it.
                UnitOfWork newUnitOfWork = new UnitOfWork(this.BusinessContext);
                List<IList<dvObjectProperty>> userPropertyLists = null;
                
                // USER DATEN VON AD ABFRAGEN UND IN VARIABLE USERPROPERTYLISTS SPEICHERN
                UnitOfWorkHelpers.RunBusiness(newUnitOfWork, delegate(ISession _session, BusinessConnector _business)
                {
                    Usersessions usersession = this.ActiveUserSession;
                    // The session's execution context is switched to DvImportContext before each
                    // business step of the sync.
                    usersession.CurrentExecutionContext = Data.Dal.ExecutionContext.DvImportContext;

                    // The first step only reads the property lists; writing them happens in a
                    // second RunBusiness call.
                    userPropertyLists = _business.AuthenticationModuleManagement.GetPropertyListsForUserSynchronisation(request.AuthenticationConfigurationId);
                }, IsolationLevel.ReadUncommitted);

                // A null result skips the write step entirely.
                if(userPropertyLists != null)
                {
                    // ALLE USER IN DIE CYRAVIK-DB NACHTRAGEN BZ, IM 
                    // EINE TRANSAKTION ANLEGEN => DAZU WIRD EINE NEUE UNIT-OF-WORK (ANALOG ZUR
                    // WEB-SESSION) INSTANZIIERT
                    UnitOfWorkHelpers.RunBusiness(newUnitOfWork, delegate(ISession _session, BusinessConnector _business)
                    {
                        Usersessions usersession = this.ActiveUserSession;
                        usersession.CurrentExecutionContext = Data.Dal.ExecutionContext.DvImportContext;
                        _business.AuthenticationModuleManagement.SetUserSynchronisationData(userPropertyLists);
                    }, IsolationLevel.ReadUncommitted);
                }
            }, TaskCreationOptions.LongRunning);

            return response;
        }
    }

    [NeedsAdminRights]
    public class Admin_SetAuthenticationUsermanagementUserService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetAuthenticationUsermanagementUser request)
        {
            Admin_SetAuthenticationUsermanagementUserResponse response = new Admin_SetAuthenticationUsermanagementUserResponse();
            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, delegate(ISession _session, BusinessConnector _business)
            {
                // The result list is whatever AddUsermanagementItems returns for adding the given
                // user information under GroupObjectId.
                response.ResultList = _business.AuthenticationModuleManagement.AddUsermanagementItems(request.AuthenticationConfigurationId, request.GroupObjectId, request.UserInformation);

            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }

    [NeedsAdminRights]
    public class Admin_GetAuthenticationUsermanagementTreeService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetAuthenticationUsermanagementTree request)
        {
            return this.Post(request);
        }

        public object Post(Admin_GetAuthenticationUsermanagementTree request)
        {
            Admin_GetAuthenticationUsermanagementTreeResponse response = new Admin_GetAuthenticationUsermanagementTreeResponse();
            // The execution context is changed on the request's own session and this method does
            // not set it back.
            this.ActiveUserSession.CurrentExecutionContext = Data.Dal.ExecutionContext.DvImportContext;

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, delegate(ISession _session, BusinessConnector _business)
            {
                Authenticationmoduleconfiguration config = _business.AuthenticationModuleManagement.AllAuthenticationModuleConfigurations.FirstOrDefault(x => x.Configurationid == request.AuthenticationConfigurationId);
                IList<Objects> authAllUsers = null;
                // Root 0 means list the groups that carry this configuration's system reference
                // (no users); any other Root lists the users of that group for this configuration.
                if (request.Root == 0)
                {
                    authAllUsers = _business.UserFunctions.GetUsersAndGroupsList(new GetUsersAndGroupsList
                    {
                        FilterBySystemReferenceId = config.Systemreference,
                        IncludeGroups = true,
                        IncludeUsers = false,
                        SessionGuid = request.SessionGuid
                    }, true);

                }
                else
                {
                    authAllUsers = _business.UserFunctions.GetUsersByGroupAndAuthenticationConfigurationId(request.Root, request.AuthenticationConfigurationId);
                }

                // Entries are sorted by Name before being mapped to DTOs, so the tree shows in
                // alphabetical order.
                authAllUsers = authAllUsers.OrderBy(x => x.Name).ToList();

                response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(authAllUsers);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }

    /// <summary>
    /// Static failed-login throttle kept entirely in the cache region CACHEREGION_INVALIDUSERLOGIN,
    /// keyed per system reference and user name.
    /// </summary>
    internal class InvalidLoginHandler
    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Throws LoginRejectedException while a block entry exists for the user and returns
        /// normally otherwise; uiCulture only selects the language of the message.
        /// </summary>
        internal static void CheckUserLoginAndBlockOrPass(int systemReference, string userName, string uiCulture = "en-GB")
        {
            string cacheKey = ConstValues.GetCacheKeyForBlockUserLogin(systemReference, userName);
            InvalidLoginAttempt invalidUserLoginAttempt = CacheHelper.Get<InvalidLoginAttempt>(cacheKey, "CACHEREGION_INVALIDUSERLOGIN");
            if (invalidUserLoginAttempt != null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(new Usersessions { UiCulture = uiCulture }, "CreateSession", "CreateSession_LoginRejectedException_UserBlocked", new object[] { userName });
                throw new LoginRejectedException(userName, message);
            }
        }

        /// <summary>
        /// Always ends by throwing InvalidUserLoginException: it records the failed attempt, sets a
        /// block whose length depends on the attempt count, and reports that length to the caller.
        /// </summary>
        internal static void RaiseInvalidUserLoginException(object sender, int systemReference, string userName, string uiCulture = "en-GB")
        {
            string cacheKey = ConstValues.GetCacheKeyForAttemptedUserLogin(systemReference, userName);
            // The attempt counter lives under a different key from the block entry, so it outlives
            // the short block and keeps counting across blocks.
            InvalidLoginAttempt userLogin = CacheHelper.Get<InvalidLoginAttempt>(cacheKey, "CACHEREGION_INVALIDUSERLOGIN");
            if (userLogin == null)
            {
                userLogin = new InvalidLoginAttempt
                {
                    AttemptCount = 0,
                    InvalidLoginAttemptDateTime = DateTime.Now,
                    SystemReference = systemReference,
                    UserName = userName
                };
            }
            userLogin.AttemptCount++;
            userLogin.InvalidLoginAttemptDateTime = DateTime.Now;

            // The updated counter is stored with SecurityCacheItemPolicy, so its lifetime, and
            // therefore when counting starts over, is set by that policy.
            CacheHelper.Set(cacheKey, userLogin, ConstValues.SecurityCacheItemPolicy, "CACHEREGION_INVALIDUSERLOGIN");

            int blockingSeconds = 0;
            // Attempts one to three block for 2 seconds, any later attempt for 60. Example: the
            // fourth failure while the counter is still cached gives a 60-second block.
            switch (userLogin.AttemptCount)
            {
                case 1:
                case 2:
                case 3: 
                    blockingSeconds = 2;
                    break;
                default:
                    blockingSeconds = 60;
                    break;
            }
            
            DateTime blockForDate = DateTime.Now.AddSeconds(blockingSeconds);
            string cacheKeyBlock = ConstValues.GetCacheKeyForBlockUserLogin(systemReference, userName);
            // The block entry expires absolutely after blockingSeconds, which is what ends the
            // rejection in CheckUserLoginAndBlockOrPass.
            CacheItemPolicy cacheItemPolicyBlock = new CacheItemPolicy
            {
                AbsoluteExpiration = DateTime.Now.AddSeconds(blockingSeconds)
            };

            CacheHelper.Set(cacheKeyBlock, userLogin, cacheItemPolicyBlock, "CACHEREGION_INVALIDUSERLOGIN");

            string serviceReference = "";
            // The sender's type chooses the message group used for localization; any other sender
            // leaves the reference as an empty string.
            if (sender is UserManagement.UserLoginService)
                serviceReference = "UserLogin";
            else if (sender is UserManagement.ChangePasswordService)
                serviceReference = "ChangePassword";
            // The message is given the block length in seconds as its parameter.
            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(new Usersessions { UiCulture = uiCulture }, serviceReference, "UserLogin_InvalidUserLoginException_BlockedFor", new object[] { blockingSeconds });
            throw new InvalidUserLoginException(userName, message);
        }

        /// <summary>
        /// Cached record of failed logins for one system reference and user name: how many and when
        /// the last one happened.
        /// </summary>
        internal class InvalidLoginAttempt
        {
            internal DateTime InvalidLoginAttemptDateTime { get; set; }
            internal int SystemReference { get; set; }
            internal string UserName { get; set; }
            internal int AttemptCount { get; set; }            
        }
    }

    [NeedsAdminRights]
    public class Admin_SetAuthenticationModuleService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetAuthenticationModule request)
        {
            Admin_SetAuthenticationModuleResponse response = new Admin_SetAuthenticationModuleResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, delegate(ISession _session, BusinessConnector _business)
            {
                // The DTO is mapped to an entity, saved together with its property list, and the
                // entity returned by the save is mapped back into the response.
                Authenticationmoduleconfiguration module = StaticObjects.AutoMapperInstance.Map<Authenticationmoduleconfiguration>(request.AuthenticationModuleConfiguration);
                var savedModule = _business.AuthenticationModuleManagement.SetAuthenticationModuleConfiguration(module, request.ConfigurationPropertyList);
                response.SavedConfiguration = StaticObjects.AutoMapperInstance.Map<dtoAuthenticationmoduleconfiguration>(savedModule);
            },IsolationLevel.ReadUncommitted);

            return response;
        }

    }

    [NeedsAdminRights]
    public class Admin_GetAuthenticationModuleConfigurationPropertiesService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetAuthenticationModuleConfigurationProperties request)
        {
            return this.Post(request);
        }

        /// <summary>
        /// With a positive id the stored configuration is returned; with no id but a module class
        /// an empty template from that class is returned; otherwise the list stays null and
        /// SupportsUsermanagement false.
        /// </summary>
        public object Post(Admin_GetAuthenticationModuleConfigurationProperties request)
        {
            Admin_GetAuthenticationModuleConfigurationPropertiesResponse response = new Admin_GetAuthenticationModuleConfigurationPropertiesResponse();
            response.ConfigurationPropertyList = null;
            
            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, delegate(ISession _session, BusinessConnector _business)
            {
                response.SupportsUsermanagement = false;
                if (request.AuthenticationModuleConfigurationId > 0)
                {
                    var config = _business.AuthenticationModuleManagement.AllAuthenticationModuleConfigurations.FirstOrDefault(x => x.Configurationid == request.AuthenticationModuleConfigurationId);
                    if (config != null)
                    {
                        string json = config.Configuration;
                        // The stored Configuration column holds a JSON list of configuration
                        // values, read with ServiceStack's JsonSerializer.
                        response.ConfigurationPropertyList = JsonSerializer.DeserializeFromString<List<AuthenticationModuleConfigurationValue>>(json);

                        // A configuration with no loaded plugin instance reports user management
                        // as unsupported instead of failing on the lookup.
                        if (StaticObjects.AuthenticationModulePluginInstances.ContainsKey(config.Configurationid))
                            response.SupportsUsermanagement = StaticObjects.AuthenticationModulePluginInstances[config.Configurationid].UserManagementSupported;
                    }
                }
                else if (!string.IsNullOrEmpty(request.AuthenticationModuleClass))
                {
                    // ES WIRD KEINE KONFIGURATION ÜBERGEGEBEN, DAHER EINE VORLAGE DURCH DIE INSTANZ ZURÜCKGEBEN
                    response.ConfigurationPropertyList = _business.AuthenticationModuleManagement.GetEmptyAuthenticationModuleConfiguration(request.AuthenticationModuleClass);
                }
            },IsolationLevel.ReadUncommitted);

            return response;
        }

    }

    [NeedsAdminRights]
    public class Admin_GetAuthenticationModulePluginsService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetAuthenticationModulePlugins request)
        {
            return this.Post(request);
        }

        public object Post(Admin_GetAuthenticationModulePlugins request)
        {
            Admin_GetAuthenticationModulePluginsResponse response = new Admin_GetAuthenticationModulePluginsResponse();

            // Built only from the registered plugin types in memory, without touching the
            // database.
            var moduleInfos = StaticObjects.AuthenticationModulePluginTypes.Values.Select(x => x.AuthenticationModuleInfo).ToList();

            response.ResultList = StaticObjects.AutoMapperInstance.Map<List<dtoAuthenticationmoduleplugin>>(moduleInfos);

            return response;
        }

    }

}
