/*
 * Finds users and groups that are stored as generic objects, decides whether a user may log in,
 * creates users on demand for external authentication, keeps their group relations in step and
 * opens a login session. ExtendedUserLogin is the entry point. It checks that the system is
 * registered and active, reads the reactivation values, then finds or creates the user and merges
 * the supplied properties. It then checks the allow-login flags and the configuration assignment,
 * syncs the group links, resolves the primary group, and finally returns either a connected
 * session or the external user. All reads and writes go through the NHibernate session inherited
 * from BusinessBase, and the only explicit Flush is the one after a new reactivation token is set.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using cyravik.Services.Common;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using cyravik.Contract.Exceptions;
using System.Linq;
using cyravik.Services.History;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;

namespace cyravik.Services.UserManagement
{
    /// <summary>
    /// Queries use property names ("Name", "Systemreference", "Deleteflag", "Objecttype") as
    /// strings, so renaming a mapped property breaks them at run time, not at compile time.
    /// </summary>
    internal class BusinessUserManagement : BusinessBase
    {
        /// <summary>
        /// Definition id of the user's boolean allow-login attribute. IsLoginAllowed reads it, and
        /// CreateVirtualUser sets it to true on every user it creates.
        /// </summary>
        private const int UserAllowLoginDefinitionId = 2;
        /// <summary>
        /// Definition id of the group's boolean allow-login attribute, read through ExBA in
        /// IsLoginAllowed and IsExternalUserAllowed and through ExA keyed by this int in
        /// GetInternalGroupsForUser.
        /// </summary>
        private const int GroupAllowLoginDefinitionId = 5;

        #region Construction

        internal BusinessUserManagement(ISession session)
            : base(session)
        { 
        }
        #endregion

        #region getObjects
        /// <summary>
        /// Matches the name case-insensitively within one system and only among users whose
        /// Deleteflag is at or below TO_BE_ARCHIVED, so objects flagged for archiving are still
        /// found. UniqueResult gives null when nothing matches and throws when more than one row
        /// matches.
        /// </summary>
        internal Data.Dal.Objects GetUser(int systemReferenceId, string userName)
        {
            Data.Dal.Objects objUser;
            objUser = base.Session.CreateCriteria(typeof(cyravik.Data.Dal.Objects))
                .Add(Restrictions.Eq("Name", userName).IgnoreCase())
                .Add(Restrictions.Eq("Systemreference", systemReferenceId))
                .Add(Restrictions.Le("Deleteflag", (int)dvDeleteFlag.TO_BE_ARCHIVED))
                .Add(Restrictions.Eq("Objecttype", (int)dvObjectType.User))
                .UniqueResult<Data.Dal.Objects>();

            return objUser;
        }

        /// <summary>
        /// Same filters as the name lookup but keyed by object id, so a user id from another system
        /// or of a group object yields null.
        /// </summary>
        internal Data.Dal.Objects GetUser(int systemReferenceId, int userId)
        {
            Data.Dal.Objects objUser;
            objUser = base.Session.CreateCriteria(typeof(cyravik.Data.Dal.Objects))
                .Add(Restrictions.Eq("Objectid", userId))
                .Add(Restrictions.Eq("Systemreference", systemReferenceId))
                .Add(Restrictions.Le("Deleteflag", (int)dvDeleteFlag.TO_BE_ARCHIVED))
                .Add(Restrictions.Eq("Objecttype", (int)dvObjectType.User))
                .UniqueResult<Data.Dal.Objects>();

            return objUser;
        }

        /// <summary>
        /// Group counterpart of the name lookup for users, with the same case-insensitive match and
        /// delete-flag limit.
        /// </summary>
        internal Data.Dal.Objects GetGroup(int systemReferenceId, string GroupName)
        {
            Data.Dal.Objects objGroup;
            objGroup = base.Session.CreateCriteria(typeof(cyravik.Data.Dal.Objects))
                .Add(Restrictions.Eq("Name", GroupName).IgnoreCase())
                .Add(Restrictions.Eq("Systemreference", systemReferenceId))
                .Add(Restrictions.Le("Deleteflag", (int)dvDeleteFlag.TO_BE_ARCHIVED))
                .Add(Restrictions.Eq("Objecttype", (int)dvObjectType.Group))
                .UniqueResult<Data.Dal.Objects>();
            return objGroup;
        }

        /// <summary>
        /// Looks up a group by id. CreateVirtualUser and GetInternalGroupsForUser use this overload
        /// whenever the supplied group id is positive.
        /// </summary>
        internal Data.Dal.Objects GetGroup(int systemReferenceId, int groupId)
        {
            Data.Dal.Objects objGroup;
            objGroup = base.Session.CreateCriteria(typeof(cyravik.Data.Dal.Objects))
                .Add(Restrictions.Eq("Objectid", groupId))
                .Add(Restrictions.Eq("Systemreference", systemReferenceId))
                .Add(Restrictions.Le("Deleteflag", (int)dvDeleteFlag.TO_BE_ARCHIVED))
                .Add(Restrictions.Eq("Objecttype", (int)dvObjectType.Group))
                .UniqueResult<Data.Dal.Objects>();
            return objGroup;
        }
        #endregion

        #region userManagement
        /// <summary>
        /// Returns true only if the user's own allow-login flag is set and, for users with a
        /// non-negative parent, the primary group's flag is set too. Example: a user with
        /// Parentobject -2, no group and a true flag gets true, while a user with Parentobject 10
        /// and a null group gets false.
        /// </summary>
        internal bool IsLoginAllowed(Data.Dal.Objects objUser, Data.Dal.Objects objPrimaryGroup)
        {
            if (objUser == null)
                return false;

            //Overwrite activation from account
            bool accountAllowLogin = false;
            // Any one matching attribute with a true value is enough. Entries that belong to
            // another object or use another definition are ignored.
            foreach (var ot in objUser.ExBA.Values)
            {
                // Convert.ToBoolean runs on whatever Value holds, so a non-convertible value
                // throws rather than counting as false.
                if (ot.Object.Objectid == objUser.Objectid && ot.Objecttypedefinition.Objecttypedefinitionid == UserAllowLoginDefinitionId && Convert.ToBoolean(ot.Value))
                {
                    accountAllowLogin = true;
                }
            }

            // Negative parents, such as the -2 given by CreateVirtualUser, mark users without a
            // hierarchy group. For them the account flag alone decides, and the group's flag is
            // checked instead by GetInternalGroupsForUser when ExtendedUserLogin picks a linked
            // group.
            if (objUser.Parentobject < 0 && objPrimaryGroup == null)
                return accountAllowLogin;

            //If user has no primary group then it is not allowed to login
            if (objPrimaryGroup == null)
                return false;

            bool groupAllowLogin = false;
            foreach (var ot in objPrimaryGroup.ExBA.Values)
            {
                if (ot.Object.Objectid == objPrimaryGroup.Objectid && ot.Objecttypedefinition.Objecttypedefinitionid == GroupAllowLoginDefinitionId && Convert.ToBoolean(ot.Value))
                {
                    groupAllowLogin = true;
                }
            }

            if (accountAllowLogin && groupAllowLogin)
                return true;

            return false;
        }

        /// <summary>
        /// Builds, saves and logs a new user object for the authentication module configuration. It
        /// returns null only for the Windows module class when no groups were supplied, which
        /// ExtendedUserLogin then treats as "user not found".
        /// </summary>
        private Data.Dal.Objects CreateVirtualUser(BusinessConnector b, Data.Dal.Authenticationmoduleconfiguration amc, AuthenticationUserLogin aul)
        {
            if (amc.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Windows", StringComparison.InvariantCultureIgnoreCase))
            {
                if (aul.Groups == null || aul.Groups.Count < 1)
                {
                    this.aku.DebugFormat("Could not find any valid groups for user {0} in system {1}", aul.Username, amc.Systemreference);
                    //If user found, but he could not be added to a group, then he is not allowed to login, so he can only visit the anonymous login page
                    return null;
                }
            }

            // AD-User can log in to a configuration without group assignment -> group -2
            int groupId = -2;
            string abspath = ".";
            string otpath = ".";

            // Only the first supplied group is used, and only if its id is positive. Otherwise the
            // user keeps parent -2 and the "." paths.
            if (aul.Groups != null && aul.Groups.Count > 0 && aul.Groups[0].GroupId > 0)
            {
                groupId = aul.Groups[0].GroupId;
                var group = this.GetGroup(amc.Systemreference, groupId);
                if (group != null)
                {
                    // The new user's paths extend the parent group's paths: the group's object id
                    // wrapped in dots is appended to Abspath, and the group's object type likewise
                    // to Otpath.
                    abspath = group.Abspath + string.Format(".{0}.", group.Objectid);
                    otpath = group.Otpath + string.Format(".{0}.", group.Objecttype);
                }
                else
                {
                    // A positive group id that does not resolve in this system aborts creation
                    // with an exception, not a null.
                    throw new ApplicationException(string.Format("Cannot create user {0}: Group {1} could not be found", aul.Username, groupId));
                }
            }

            // Usercreated starts as the reserved system user because the new object has no id yet.
            // It is replaced by the user's own id once Save has assigned one.
            var user = new Data.Dal.Objects()
            {
                Name = aul.Username,
                Objecttype = (int)dvObjectType.User,
                Datecreated = DateTime.Now,
                Usercreated = (int)dvReservedObjectIds.ReservedSystemUser,
                Createdusername = aul.Username,
 
                Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.None,
                Parentobject = groupId,
 
                Systemreference = amc.Systemreference,
                Abspath = abspath,
                Otpath = otpath
            };

            int activateUserTypeDefId = UserAllowLoginDefinitionId;

            // The allow-login attribute is attached with value true, so the account flag checked
            // by IsLoginAllowed passes for every user this method creates.
            var objActivateUserTypeDef = Session.Get<Data.Dal.Objecttypedefinition>(activateUserTypeDefId);
            user.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>();
            user.ExBA.Add(objActivateUserTypeDef, new Extendedboolattributes() { Object = user, Objecttypedefinition = objActivateUserTypeDef, Value = true });

            //If user is created automatically then Login is allowed
            var autItemObjectType = b.ObjectTypes.GetObjectType((int)dvObjectType.User);
            // The configuration id stored here is compared with amc.Configurationid on every later
            // login. A user created through configuration 3 is therefore refused when logging in
            // through configuration 4.
            var configIdObjectTypeDef = b.ObjecttypeDefinition.GetObjectTypeDefinitionByName(autItemObjectType, "AuthenticationConfigurationId", true);

            user.ExNA = new Dictionary<Objecttypedefinition, Extendednumericattributes>();
            user.ExNA.Add(configIdObjectTypeDef, new Extendednumericattributes() { Object = user, Objecttypedefinition = configIdObjectTypeDef, Value = amc.Configurationid });

            Session.Save(user);

            // Save has assigned Objectid by this point, so the user becomes its own creator, and
            // Update writes that change.
            user.Usercreated = user.Objectid;

            Session.Update(user);

            // The metadata dump is taken after saving, so it reflects the stored object including
            // its id.
            string metaDataDump = b.Browsing.GetObjectMetadataDump(user);


            // This session object is built only to carry user id and name into the event log entry
            // and is not saved here.
            var session = new Data.Dal.Usersessions()
            {
                User = user.Objectid,
                Userloginname = user.Name,
            };

            // Insert Entry in Eventlog
            EventLogger.LogEvent(Session, user, 0, metaDataDump, amc.Authenticationmodulename, session, dvEvent.CreateNewObject);

            return user;
        }

        /// <summary>
        /// Relations from the user's relating objects to groups whose name contains a backslash are
        /// removed unless the group is still in the fitting list. Relations to every fitting group
        /// are then created or refreshed. Returns the first fitting group, or null when there are
        /// none.
        /// </summary>
        public Data.Dal.Objects ManageGroupLinksForVirtualUser(Data.Dal.Authenticationmoduleconfiguration amc, AuthenticationUserLogin aul, Data.Dal.Objects user, string uiCulture)
        {
            int[] linkIds = Business.ObjectRelations.GetRelatingObjectIds(user.Objectid);
            // Fitting groups are the supplied groups that resolve in this system and carry a true
            // allow-login flag.
            List<Data.Dal.Objects> fittingGroups = GetInternalGroupsForUser(amc.Systemreference, aul, uiCulture);

            var groupCrit = Session.CreateCriteria<Data.Dal.Objects>();

            groupCrit.Add(Restrictions.In("Objectid", linkIds))
                    .Add(Restrictions.Eq("Objecttype", (int)dvObjectType.Group))
            ;

            var existingLinks = groupCrit.List<Data.Dal.Objects>();

            foreach (var groupLink in existingLinks)
            {
                //Do not update any link that is not managed by active directory or VMS security
                if (!groupLink.Name.Contains(@"\"))
                    continue;

                // List.Contains compares entity instances. It works here because both lists come
                // from the same NHibernate session, which hands out one instance per row.
                if (fittingGroups.Contains(groupLink) == false)
                    DeleteLink(groupLink, user);
            }

            foreach (var group in fittingGroups)
                CreateLink(group, user, user, $"{amc.Authenticationmoduleclass}[{amc.Configurationid}]");

            // The order follows aul.Groups, so the first supplied group that qualifies becomes the
            // fallback primary group in ExtendedUserLogin.
            if (fittingGroups.Count > 0)
                return fittingGroups[0];
            else
                return null;
        }

        /// <summary>
        /// Resolves each supplied group by id when the id is positive, else by name. It keeps only
        /// groups whose ExA entry for the group allow-login definition is true. Null Groups gives
        /// an empty list, and a group listed twice is added twice.
        /// </summary>
        private List<Data.Dal.Objects> GetInternalGroupsForUser(int systemReference, AuthenticationUserLogin aul, string uiCulture)
        {
            var retVal = new List<Data.Dal.Objects>();
            var processedGroupnames = new List<string>();

            //If usergroups exist
            if (aul.Groups != null)
            {
                foreach (AuthenticationGroupInformation groupInfo in aul.Groups)
                {
                    Data.Dal.Objects group = null;

                    if (groupInfo.GroupId > 0)
                    {
                        group = GetGroup(systemReference, groupInfo.GroupId);
                    }
                    else if (!String.IsNullOrEmpty(groupInfo.Groupname))
                    {
                        group = GetGroup(systemReference, groupInfo.Groupname);
                    }

                    // The (bool) cast requires Value to hold a boxed bool. Any other type throws
                    // instead of being skipped.
                    if (group != null && group.ExA.ContainsKey(GroupAllowLoginDefinitionId) && (bool)group.ExA[GroupAllowLoginDefinitionId].Value)
                        retVal.Add(group);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Does nothing when obj's parent already is storeToObject, because the primary group needs
        /// no extra relation. An existing relation is re-stamped with the acting user and set to
        /// AdrelationGroup with an empty comment. A missing one is created with the comment
        /// "ActiveDirectory".
        /// </summary>
        internal void CreateLink(Data.Dal.Objects storeToObject, Data.Dal.Objects obj, Data.Dal.Objects actingUser, string comment)
        {
            if (obj.Parentobject == storeToObject.Objectid)
                return;

            var relation = GetObjectRelation(storeToObject, obj);
            if (relation != null)
            {
                relation.Dateedited = DateTime.Now;
                relation.Useredited = actingUser.Objectid;
                relation.Usereditedname = actingUser.Name;
                relation.Relationtype = (int)dvRelationType.AdrelationGroup;
                relation.Relationcomment = "";
                Session.Update(relation);
            }
            else
            {
                relation = new Data.Dal.Objectrelations()
                {
                    Sourceobject = storeToObject,
                    Relatedobject = obj,
                    Relationtype = (int)dvRelationType.AdrelationGroup,
                    Datecreated = DateTime.Now,
                    Usercreated = actingUser.Objectid,
                    Usercreatedname = actingUser.Name,
                    Relationcomment = "ActiveDirectory"
                };
                Session.Save(relation);
            }
        }

        /// <summary>
        /// Matches on the exact source and related pair, so a relation stored the other way round
        /// is not found. UniqueResult throws if the pair exists twice.
        /// </summary>
        internal Data.Dal.Objectrelations GetObjectRelation(Data.Dal.Objects storeToObject, Data.Dal.Objects obj)
        {
            var tmpCrit = Session.CreateCriteria<Data.Dal.Objectrelations>();
            tmpCrit.Add(Restrictions.Eq("Sourceobject", storeToObject))
                   .Add(Restrictions.Eq("Relatedobject", obj))
            ;
            return tmpCrit.UniqueResult<Data.Dal.Objectrelations>();
        }

        /// <summary>
        /// Deleting a relation that does not exist is a no-op.
        /// </summary>
        internal void DeleteLink(Data.Dal.Objects storeToObject, Data.Dal.Objects obj)
        {
            var relation = GetObjectRelation(storeToObject, obj);
            if (relation != null)
            {
                Session.Delete(relation);
            }
        }
        #endregion
        #region Login
        /// <summary>
        /// The out values are set first so they are defined on every path. Any failed check throws
        /// a localized exception carrying the user name. On success it returns the connected
        /// session, or null with externalUser set for download requests and Native external users.
        /// </summary>
        internal Data.Dal.Usersessions ExtendedUserLogin(AuthenticationInformation ai, AuthenticationUserLogin aul, Data.Dal.Authenticationmoduleconfiguration amc, IAuthenticationModule iam, bool isDownloadDocumentRequest, out dvExternalUserRelation isExternalUser, out Data.Dal.Objects externalUser)
        {

            Data.Dal.Usersessions retVal = null;
            string reactivationToken = string.Empty;
            bool createReactivateToken = false;
            isExternalUser = dvExternalUserRelation.None;
            externalUser = null;

            BusinessRegisteredSystemsManagement regMan = new BusinessRegisteredSystemsManagement(base.Session);
            // A system missing from the registered list, or one marked Disabled or Deactivated,
            // stops login before any user lookup.
            if (regMan.RegisteredSystemsList.ContainsKey(amc.Systemreference))
            {
                Data.Dal.Registeredsystems regSys = regMan.RegisteredSystemsList[amc.Systemreference];
                if (regSys.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled || regSys.Systemstatus == (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                {
                    // A throwaway session object only carries the UI culture for the localized
                    // message lookup.
                    LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidSystemReferenceException_SystemLocked");
                    throw new InvalidSystemReferenceException(aul.Username, lsm);
                }
            }
            else
            {
                LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidSystemReferenceException_SystemNotFound");
                throw new InvalidSystemReferenceException(aul.Username, lsm);
            }
            //Authenticate user token
            AuthenticationInformationValue info = ai.Values.FirstOrDefault(x => x.IsReactivationToken == true);
            if (info != null && !string.IsNullOrEmpty(info.FieldValueString))
            {
                reactivationToken = info.FieldValueString;
            }
            //if reactivate token was set then create a new reactivation token on success user login
            info = ai.Values.FirstOrDefault(x => x.IsReactivationTokenIndicator == true);
            if (info != null && info.FieldValueBool.HasValue && info.FieldValueBool.Value == true)
            {
                createReactivateToken = true;
            }

            Data.Dal.Usersessions objUss = new Data.Dal.Usersessions()
            {
                UiCulture = ai.UiCulture,
                Userloginname = String.IsNullOrEmpty(aul.Username) ? "Anonymous (not authenticated)" : aul.Username,
                CurrentExecutionContext = Data.Dal.ExecutionContext.UserContext,
                Systemreference = amc.Systemreference
            };
            BusinessConnector b = new BusinessConnector(Session, objUss);

            Data.Dal.Objects objUser = null;
            // A non-zero user id takes precedence over the user name.
            if (aul.Userid != 0)
            {
                objUser = GetUser(amc.Systemreference, aul.Userid);
            }
            else
            {
                objUser = GetUser(amc.Systemreference, aul.Username);
            }

            if (aul.CreateUserIfNotFound)
            {
                if (objUser == null && aul != null)
                {
                    this.aku.DebugFormat("Create virtual user {0} in system {1}", aul.Username, amc.Systemreference);
                    // A null result here, from the Windows module without groups, falls through to
                    // the not-found branch below.
                    objUser = this.CreateVirtualUser(b, amc, aul);
                }
                //if the user did not exists than it has been automatically created
                //so we need to add the user properties to the user because the creator was not able to access the udf properties
                if(objUser != null && aul != null && aul.UserProperties != null) 
                {
                    // Set full access rights for rights availability check
                    objUser.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;

                    IList<dvObjectProperty> useProperties = b.Browsing.GetObjectPropertyList(objUser, cyravik.Contract.Operations.Browsing.GetObjectProperties.RequestPurpose.ModifyExisting);
                    b.Browsing.MergePropertyList(useProperties, aul.UserProperties, null, false);

                    objUser = b.Browsing.GetObjectFromPropertyList(this, useProperties);
                    Session.Update(objUser);
                }
            }

            //User on authorized system will be login in
            if (objUser != null)
            {
                // Session.Get returns null when no object has the parent id, as with the -2 given
                // to ungrouped users.
                Data.Dal.Objects objGroup = Session.Get<Data.Dal.Objects>(objUser.Parentobject);

                if (IsLoginAllowed(objUser, objGroup) == false)
                {
                    this.aku.DebugFormat("Login for user {0} is not allowed by allowlogin-property in system {1}", aul.Username, amc.Systemreference);
                    LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidUserLoginException_LoginDenied", new object[] { objUser.Name });
                    throw new InvalidUserLoginException(aul.Username, lsm);
                }

                //Check that user has a valid authentication configuration assignment
                var autItemObjectType = default(Data.Dal.Objecttypes);
                var configIdObjectTypeDef = default(Data.Dal.Objecttypedefinition);
                // Failure to resolve the user type or the AuthenticationConfigurationId definition
                // is logged and reported only as a generic login failure.
                try
                {                    
                    autItemObjectType = b.ObjectTypes.GetObjectType((int)dvObjectType.User);
                    configIdObjectTypeDef = b.ObjecttypeDefinition.GetObjectTypeDefinitionByName(autItemObjectType, "AuthenticationConfigurationId", true);
                }
                catch (Exception ex)
                {
                    this.aku.Warn("Error while checking AuthenticationConfigurationAssignment. Further Details:", ex);
                    LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidUserLoginException");
                    throw new InvalidUserLoginException(aul.Username, lsm);
                }

                // Users without the configuration attribute, such as ones created through other
                // means, are refused even when the allow-login flags pass.
                if (objUser.ExNA == null || !objUser.ExNA.ContainsKey(configIdObjectTypeDef))
                {
                    this.aku.WarnFormat("No AuthenticationConfigurationId-Field was specified for user {0}", aul.Username);
                    LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidUserLoginException");
                    throw new InvalidUserLoginException(aul.Username, lsm);
                }

                // The (int) cast assumes Value holds a boxed int.
                if (amc.Configurationid != (int)objUser.ExNA[configIdObjectTypeDef].Value)
                {
                    this.aku.WarnFormat("Authentication configuration assignment and login is invalid for user {0}", aul.Username);
                    LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidUserLoginException");
                    throw new InvalidUserLoginException(aul.Username, lsm);
                }

                // Group links are synced before the primary group is resolved, so the first
                // fitting group can serve as primary group just below.
                Data.Dal.Objects primaryGroup = this.ManageGroupLinksForVirtualUser(amc, aul, objUser, ai.UiCulture);

                if (objGroup == null)
                {
                    //If user has no primary group then it is not allowed to login
                    if (objUser.Parentobject < 0)
                    {
                        // For ungrouped users the first fitting group becomes the session's group,
                        // and without one login is refused.
                        if (primaryGroup != null)
                            objGroup = primaryGroup;
                        else
                        {
                            this.aku.DebugFormat("Could not find linked AD-Group for user {0} in system {1}", aul.Username, amc.Systemreference);
                            LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidUserLoginException_LoginDenied", new object[] { objUser.Name });
                            throw new InvalidUserLoginException(aul.Username, lsm);
                        }
                    }
                    else
                    {
                        this.aku.DebugFormat("Found user {0} in hierarchy in system {1} but he is not in a primary group", aul.Username, amc.Systemreference);
                        LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidUserLoginException_LoginDenied", new object[] { objUser.Name });
                        throw new InvalidUserLoginException(aul.Username, lsm);
                    }
                }

                // Computed only after a group has been fixed, because a primary group that is the
                // external group counts as a link.
                isExternalUser = this.IsExternalUserAllowed(objUser, objGroup);
                // In these two cases no session is connected. The caller receives the user through
                // externalUser and a null result.
                if (isDownloadDocumentRequest || isExternalUser == dvExternalUserRelation.Native)
                {
                    externalUser = objUser;
                    retVal = null;
                }
                else
                {
                    retVal = Business.SessionManagement.ConnectSession(objUser, objGroup, reactivationToken, ai, amc, iam);
                }
            }

            else
            {
                //User with such name could not be found within the authorized system hierarchy 
                this.aku.DebugFormat("Could not find user {0} in system {1}", aul.Username, amc.Systemreference);
                LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions(){UiCulture = ai.UiCulture}, "UserLogin", "UserLogin_InvalidUserLoginException");
                throw new InvalidUserLoginException(aul.Username, lsm);
            }

            //if reactivate token is active and the module is able to reactivate the session
            if (retVal != null && iam.ReactivationSupported(retVal.Sessiontype) && createReactivateToken == true)
            {
                retVal.ReactivationToken = CryptoHelper.RandomString(128);
                //Update current session with 
                Session.Update(retVal);
                Session.Flush();
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Returns None for a null user, when the system's external user group does not exist, or
        /// when that group's allow-login flag is not true. Native means the external group's id is
        /// a segment of the user's Abspath. Link means the user relates to that group or has it as
        /// primary group.
        /// </summary>
        internal dvExternalUserRelation IsExternalUserAllowed(Data.Dal.Objects objUser, Data.Dal.Objects objGroup)
        {
            if (objUser == null) return dvExternalUserRelation.None;
            else
            {
                // The indexer assumes the user's system is in the registered list, as
                // ExtendedUserLogin has already checked.
                var ent = Business.RegisteredSystemsManagement.RegisteredSystemsList[objUser.Systemreference];

                var externGroup = Session.Get<Data.Dal.Objects>(ent.Externalusergroup);
                if(externGroup == null)
                {
                    return dvExternalUserRelation.None;
                }

                //if extern user group is set but not configured as external user group within the user management
                if (externGroup.ExBA.Values.ToList().Exists(ot => ot.Objecttypedefinition.Objecttypedefinitionid == GroupAllowLoginDefinitionId && Convert.ToBoolean(ot.Value)) == false)
                    return dvExternalUserRelation.None;

                //find all objects with a relation to this user
                int[] allLinkIds = Business.ObjectRelations.GetRelatingObjectIds(objUser.Objectid);
                //create query for group objects
                var groupCrit = Session.CreateCriteria<Data.Dal.Objects>();

                // Only group objects among the relating ids are loaded, mirroring the query in
                // ManageGroupLinksForVirtualUser.
                groupCrit.Add(Restrictions.In("Objectid", allLinkIds))
                        .Add(Restrictions.Eq("Objecttype", (int)dvObjectType.Group))
                ;

                //get list of all groups with a relation to this user
                var existingLinks = groupCrit.List<Data.Dal.Objects>().ToList();
                if(objGroup != null)
                {
                    // The primary group is added so it counts as a link even without a relation
                    // row.
                    existingLinks.Add(objGroup);
                }

                //if user is direct ancestor of the external group is set for the respective system then it is generally allowed to view the user
                var useAbsPathAsList = objUser.Abspath.Split('.').ToList();
                if (useAbsPathAsList.Contains(externGroup.Objectid.ToString()))
                {
                    return dvExternalUserRelation.Native;
                }

                // Link means the user is only linked to the external group, through a
                // relation or as primary group.
                return existingLinks.Contains(externGroup) ? dvExternalUserRelation.Link : dvExternalUserRelation.None;
            }
        }
    }
}
