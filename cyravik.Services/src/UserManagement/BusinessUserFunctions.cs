/*
 * Provides the user-management business operations: finding users by authentication configuration,
 * listing users and groups through NHibernate criteria with optional filters, ending user
 * sessions, reading and writing per-user settings, resetting passwords, and turning workflow role
 * names into object ids. Every method works on the inherited NHibernate Session, and most scope or
 * authorize their work by the ActiveUserSession, so the system reference and admin flags of the
 * current caller decide what is visible or allowed. The workflow-assignee filter in the user and
 * group listing calls ResolveAssignedRoles, which calls ResolveAssignedRole once for each role
 * name. LoginAllowedBean only receives the rows of a database function used to drop inactive users
 * and groups.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data.Dal;
using cyravik.Services;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.History;
using cyravik.Services.RequestFilters;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cyravik.Services.Helper.PasswordHelper;
using ObjectNotFoundException = cyravik.Contract.Exceptions.ObjectNotFoundException;

namespace cyravik.Services.UserManagement
{
    /// <summary>
    /// Holds no state of its own. Callers such as the password reset service call these methods
    /// inside a unit of work, so the Save, Update and Delete calls made here rely on that
    /// surrounding session and transaction.
    /// </summary>
    internal class BusinessUserFunctions : BusinessBase
    {
        internal BusinessUserFunctions(BusinessContext context) : base(context)
        {

        }

        /// <summary>
        /// Builds a search constraint for users whose AuthenticationConfigurationId attribute
        /// equals the given configuration, optionally narrowed to a root, and runs it through the
        /// advanced search in the configuration's own system reference.
        /// </summary>
        internal IList<Objects> GetUsersByGroupAndAuthenticationConfigurationId(int root, int authenticationConfigurationId)
        {
            var searchAMConfig = Business.AuthenticationModuleManagement.AllAuthenticationModuleConfigurations.FirstOrDefault(x => x.Configurationid == authenticationConfigurationId);

            Objecttypes userObjectType = null;
            Objecttypedefinition userAuthModuleConfigIdObjTypeDef = null;

            userObjectType = Business.ObjectTypes.GetObjectType((int)dvObjectType.User);
            // The definition id found here becomes the Field of the first constraint item, so the
            // search compares the user's AuthenticationConfigurationId attribute.
            userAuthModuleConfigIdObjTypeDef = Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(userObjectType, "AuthenticationConfigurationId", true);

            var constraint = new Constr()
            {
                Constraintname = "Users",
                Constrainttype = "Q",
                Objecttype = (int)dvObjectType.User,
                Constritems = new List<Constritems>()
                {
                    new Constritems() // add a constraint item that only users of a specific authentication module configuration id will be searched with
                    {
                        // The first item sits at position 0 and compares the attribute with the
                        // configuration id as a string; for configuration 7 the Value is "7".
                        Andor = 0,
                        Field = userAuthModuleConfigIdObjTypeDef.Objecttypedefinitionid,
                        Operator = "=",
                        Position = 0,
                        Value = searchAMConfig.Configurationid.ToString()
                    }
                }
            };

            // If a root is given (!= root object) also add this as a constr item in the query
            if (root != (int)dvStandardRoots.ROOT)
            {
                // Added only for roots other than the standard ROOT. It sits at position 1 and
                // joins the first item with Andor code 1; for root 42 its Value is "42". With the
                // standard ROOT the search returns every user of the configuration.
                constraint.Constritems.Add(new Constritems()
                {
                    Andor = 1,
                    Field = (int)dvStandardField.RootId,
                    Operator = "=",
                    Position = 1,
                    Value = root.ToString()
                });
            }

            // Required by the out parameter of GetAdvancedQueryResults; the total it receives is
            // not used.
            int count = 0;

            List<dvSort> parmSort = new List<dvSort>() { new dvSort() { SortOrder = dvSortOrder.Asc, SortProperty = dvStandardField.Object_Name } };

            // The search runs in the configuration's Systemreference, not the caller's, so the
            // users found belong to that configuration's system.
            return this.Business.Search.GetAdvancedQueryResults(constraint, parmSort, 0, 0, out count, searchAMConfig.Systemreference);
        }

        /// <summary>
        /// Gets the users and groups list.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="isAdmin">If <c>true</c>, the function also returns users and groups of other systems.</param>
        /// <returns></returns>
        internal IList<Objects> GetUsersAndGroupsList(GetUsersAndGroupsList request, bool isAdmin)
        {
            // The result is built in three stages: the criteria query, an optional merge of the
            // caller's own user and groups, and an optional login-allowed filter. Each later stage
            // replaces retVal.
            IList<Objects> retVal;
            // search users
            int filterBySystemReferenceId = 0;

            // The object types to search follow the two request flags; users, groups or both.
            List<int> objectTypesList = new List<int>();
            if (request.IncludeUsers) objectTypesList.Add((int)dvObjectType.User);
            if (request.IncludeGroups) objectTypesList.Add((int)dvObjectType.Group);

            // The alias "u" is needed by the correlated assignee subquery further down, which
            // refers to u.Objectid.
            var userOrGroupCriterias = this.Session.CreateCriteria(typeof(Objects), "u");
            userOrGroupCriterias.Add(Restrictions.In("Objecttype", objectTypesList));
            // Keeps objects whose Deleteflag is at most the NOTDELETED value.
            userOrGroupCriterias.Add(Restrictions.Le("Deleteflag", (int)dvDeleteFlag.NOTDELETED));

            // Non-admins are always limited to their own system. The system id is also kept in
            // filterBySystemReferenceId because the login-allowed function below takes it as a
            // parameter.
            if (!isAdmin)
            {
                userOrGroupCriterias.Add(Restrictions.Eq("Systemreference", ActiveUserSession.Systemreference));
                filterBySystemReferenceId = ActiveUserSession.Systemreference;
            }
            else
            {
                // Admins without a positive FilterBySystemReferenceId get all systems, and
                // filterBySystemReferenceId stays 0 when it is passed on to the login-allowed
                // function.
                if (request.FilterBySystemReferenceId > 0)
                {
                    userOrGroupCriterias.Add(Restrictions.Eq("Systemreference", request.FilterBySystemReferenceId));
                    filterBySystemReferenceId = request.FilterBySystemReferenceId;
                }
            }

            // The role filter has two steps: a coarse case-insensitive LIKE on the WORKFLOWROLES
            // attribute, then an exact match of each comma-separated entry.
            if (request.FilterByWorkflowRole != null && request.FilterByWorkflowRole.Count() > 0)
            {
                var objectType = this.Business.ObjectTypes.GetObjectType((int)dvObjectType.User);
                var workflowRolesAttrDef = this.Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(objectType, "WORKFLOWROLES", true);

                var matchingUsersOrGroupIds = new List<int>();

                foreach (var wfRole in request.FilterByWorkflowRole)
                {
                    // The %role% pattern is a substring match, so role "ADMIN" also finds a value
                    // holding "SUPERADMIN". That is why the split-and-compare step follows.
                    var workFlowRoleAttributes = Session.CreateCriteria<Extendedstringattributes>()
                                                                   .Add(Restrictions.Eq(nameof(Extendedstringattributes.Objecttypedefinition), workflowRolesAttrDef))
                                                                   .Add(Restrictions.InsensitiveLike(nameof(Extendedstringattributes.Value), "%" + wfRole + "%"));

                    var matchingWorkflowRoleAttributes = workFlowRoleAttributes.List<Extendedstringattributes>();

                    foreach (var wfRoleExSa in matchingWorkflowRoleAttributes)
                    {
                        // A null value becomes an empty string. Both sides are upper-cased, so a
                        // stored "APPROVER,REVIEWER" matches the requested role "reviewer" as
                        // "REVIEWER".
                        var wfRolesInExSa = ((wfRoleExSa.Value as string) ?? "").ToUpper();

                        var splittedWfRolesInExSa = clsHelper.GetListFromCommaSeparatedString(wfRolesInExSa).ToList();
                        if (splittedWfRolesInExSa.Contains(wfRole.ToUpper()))
                        {
                            // An id that matches several requested roles is added more than once.
                            // Inside the IN restriction below this changes nothing.
                            matchingUsersOrGroupIds.Add(wfRoleExSa.Object.Objectid);
                        }
                    }
                }

                // When roles were requested but none matched, the filter is not dropped. The
                // impossible condition Objectid < 0 makes the query return nothing.
                if (matchingUsersOrGroupIds.Count > 0)
                {
                    userOrGroupCriterias.Add(Restrictions.In("Objectid", matchingUsersOrGroupIds));
                }
                else
                {
                    // filter that nothing is found
                    userOrGroupCriterias.Add(Restrictions.Lt("Objectid", 0));
                }
            }

            if (request.IncludeOwnUserAndGroupsOnly)
            {
                // Limits the result to the ids the active session lists as the caller's own user
                // and groups.
                userOrGroupCriterias.Add(Restrictions.In(nameof(Objects.Objectid), ActiveUserSession.AllUserAndGroupIds));
            }

            if (request.FilterByWorkflowCreator)
            {
                // An uncorrelated subquery over all workflows: it keeps objects that created at
                // least one workflow.
                var createdWorkflowsUsers = DetachedCriteria.For<Workflow>()
                                                                 .SetProjection(Projections.Property(nameof(Workflow.Usercreated)));

                userOrGroupCriterias.Add(Subqueries.PropertyIn(nameof(Objects.Objectid), createdWorkflowsUsers));
            }

            if (request.FilterByWorkflowLastActiveUser)
            {
                // Same as the creator filter, using the user of each workflow's last activity.
                var lastActiveWorkflowsUsers = DetachedCriteria.For<Workflow>()
                                                               .SetProjection(Projections.Property(nameof(Workflow.Userlastactivity)));

                userOrGroupCriterias.Add(Subqueries.PropertyIn(nameof(Objects.Objectid), lastActiveWorkflowsUsers));
            }

            if (request.FilterByWorkflowAssignee)
            {
                // Loads the distinct Assignedtorole strings of all task assignments.
                // ResolveAssignedRoles then turns them into the ids of users and groups holding
                // those roles.
                var workflowAssignees = Session.CreateCriteria<Taskassignment>()
                                               .SetProjection(Projections.Distinct(Projections.Property(nameof(Taskassignment.Assignedtorole))));
                workflowAssignees.SetResultTransformer(CriteriaSpecification.DistinctRootEntity);

                var assignedRoles = workflowAssignees.List<string>();
                var dividedAssignedRoles = ResolveAssignedRoles(assignedRoles).ToList();

                // A correlated subquery tied to the outer alias "u". The constant projection
                // suffices because EXISTS only checks whether a matching assignment row exists.
                var workflowAssingedToUserOrGroup = DetachedCriteria.For<Taskassignment>("ta")
                                                                    .Add(Restrictions.EqProperty("ta.Assignedtogrouporuser","u.Objectid"))
                                                                    .SetProjection(Projections.Constant(1));

                // An object passes if a task is assigned to it directly, or if it holds a workflow
                // role that some task is assigned to.
                userOrGroupCriterias.Add(Restrictions.Disjunction()
                                                     .Add(Subqueries.Exists(workflowAssingedToUserOrGroup))
                                                     .Add(Restrictions.In(nameof(Objects.Objectid), dividedAssignedRoles)));
            }

            userOrGroupCriterias.AddOrder(Order.Asc("Name"));

            // Runs the query. The in-memory steps below work on this loaded list.
            retVal = userOrGroupCriterias.List<Objects>();

            // This second query applies only the id list. Own users or groups are added even when
            // they are deleted, of another type, in another system or excluded by the workflow
            // filters.
            if (request.AlwaysIncludeOwnUserAndGroups)
            {
                var ownUserAndGroupCriterias = Session.CreateCriteria(typeof(Objects), "u");
                ownUserAndGroupCriterias.Add(Restrictions.In(nameof(Objects.Objectid), ActiveUserSession.AllUserAndGroupIds));

                var ownUserAndGroups = ownUserAndGroupCriterias.List<Objects>();

                bool addedAnythingToResults = false;
                foreach (var userOrGroup in ownUserAndGroups)
                {
                    // Within one session NHibernate returns the same instance for the same id, so
                    // Contains spots objects the first query already loaded and avoids duplicates.
                    if (!retVal.Contains(userOrGroup))
                    {
                        retVal.Add(userOrGroup);
                        addedAnythingToResults = true;
                    }
                }

                if (addedAnythingToResults)
                {
                    // The list is sorted again only when items were appended, so the merged result
                    // keeps the order by name.
                    retVal = retVal.OrderBy(x => x.Name).ToList();
                }
            }

            // Filter inactive groups and users by:
			// - Availability period
			// - Assigment to an restricting object
            try
            {
                // Keeps only objects that appear in the result of the getloginallowed function
                // with Loginallowed equal to 1. Objects missing from the function result are
                // dropped. An object with several qualifying rows appears once for each of them.
                if (request.ExcludeInactiveUserAndGroups)
                {
                    // AliasToBean maps result columns by alias onto LoginAllowedBean properties,
                    // so the function's column names must match those property names.
                    var loginAllowedBeans = this.Session.CreateSQLQuery("SELECT * FROM dwadmin.getloginallowed(:systemreference)")
                                                        .SetParameter("systemreference", filterBySystemReferenceId)
                                                        .SetResultTransformer(Transformers.AliasToBean<LoginAllowedBean>())
                                                        .List<LoginAllowedBean>();

                    var filteredUsersOrGroups = retVal.Join(loginAllowedBeans,
                                                            userOrGroup => userOrGroup.Objectid,
                                                            login => login.Objectid,
                                                            (userOrGroup, login) => new
                                                            {
                                                                userOrGroup = userOrGroup,
                                                                login = login
                                                            })
                                                      .Where(a => a.login.Loginallowed == 1)
                                                      .Select(a => a.userOrGroup);
                    retVal = filteredUsersOrGroups.ToList();
                }
            }
            catch (Exception ex)
            {
                // Any failure while filtering is only logged. The list returned is then the one
                // from before this step, unfiltered for inactive entries.
                aku.ErrorFormat("Error while filtering inactive users and groups. Returned results are not filtered for incative groups and users. Details:{0}", ex.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Sessions of all systems are returned only when the caller is an admin and asks for all
        /// systems; otherwise only those of the active system. Results are sorted by login name.
        /// </summary>
        internal IList<Usersessions> GetActiveUsersessions(bool includeAllSystems, bool isAdmin)
        {
            var criteria = Session.CreateCriteria<Usersessions>();
            if (!isAdmin || !includeAllSystems)
                criteria.Add(Restrictions.Eq(nameof(Usersessions.Systemreference), ActiveUserSession.Systemreference));
            criteria.AddOrder(Order.Asc("Userloginname"));
            return criteria.List<Usersessions>();
        }

        /// <summary>
        /// Ends a session by deleting its Usersessions row. This is allowed for sessions of the
        /// caller's own system, or for any system when isAdmin is true.
        /// </summary>
        internal void LogOutUser(int sessionId, bool isAdmin)
        {
            var activeSession = Session.Get<Usersessions>(sessionId);
            if (activeSession != null)
            {
                if (activeSession.Systemreference == ActiveUserSession.Systemreference || isAdmin)
                {
                    Session.Delete(activeSession);
                }
                else
                {
                    // The exception text is localized through the active user session; the same
                    // pattern is used for every error in this class.
                    var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "LogOutUser", "LogOutUser_AdminRequiredException");
                    throw new AdminRequiredException(ActiveUserSession.Userloginname, tmpMessage);
                }
            }
            else
            {
                // An unknown session id is an error, not a silent no-op.
                var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "LogOutUser", "LogOutUser_SessionNotFoundException");
                throw new SessionNotFoundException(ActiveUserSession.Userloginname, tmpMessage);
            }
        }

        /// <summary>
        /// Returns only the active user's settings. A non-empty filter is matched
        /// case-insensitively, with '*' turned into '%', so "grid.*" becomes "grid.%". A null or
        /// empty filter returns every setting of the user.
        /// </summary>
        internal IList<Usersettings> GetUserSettings(string settingKeyFilter)
        {
            var userSettingsSearch = Session.CreateCriteria<Usersettings>();
            if (!string.IsNullOrEmpty(settingKeyFilter))
                // replace from old wildcard placeholder to sql-like wildcard placeholder
                userSettingsSearch.Add(Restrictions.InsensitiveLike(nameof(Usersettings.Settingkey), settingKeyFilter.Replace('*', '%')));
            userSettingsSearch.Add(Restrictions.Eq(nameof(Usersettings.User), ActiveUserSession.User));
            return userSettingsSearch.List<Usersettings>();
        }

        /// <summary>
        /// Inserts, updates or deletes one setting of the active user. A null argument is ignored.
        /// </summary>
        internal void SetUserSetting(Usersettings setting)
        {
            if (setting == null)
                return;
            // Only the caller's own settings may be written.
            if (setting.User != ActiveUserSession.User)
            {
                var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetUserSetting", "SetUserSetting_InvalidUserException", setting.User, ActiveUserSession.User, ActiveUserSession.Userloginname);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, tmpMessage);
            }
            if (string.IsNullOrEmpty(setting.Settingkey))
            {
                var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetUserSetting", "SetUserSetting_NoMetadataException");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, tmpMessage);
            }
            // The key is reused as a LIKE pattern by GetUserSettings, so a wildcard in it could
            // match many stored keys.
            if (setting.Settingkey.Contains('*') || setting.Settingkey.Contains('%'))
            {
                var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetUserSetting", "SetUserSetting_NoMetadataException_InvalidCharacters");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, tmpMessage);
            }

            // This lookup is a case-insensitive LIKE, so a stored key that differs only in case
            // counts as the same setting.
            var settings = GetUserSettings(setting.Settingkey);
            // With exactly one match, empty text deletes the stored row and other text overwrites
            // it. With no match, or several, non-empty text saves the passed object as a new row
            // and empty text does nothing.
            if (settings.Count == 1)
            {
                if (string.IsNullOrEmpty(setting.Settingtext))
                {
                    Session.Delete(settings[0]);
                }
                else
                {
                    // The loaded entity is changed instead of the passed one, so the passed
                    // instance is not attached to the session in this branch.
                    settings[0].Settingtext = setting.Settingtext;
                    Session.Update(settings[0]);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(setting.Settingtext))
                {
                    return;
                }
                else
                {
                    Session.Save(setting);
                }
            }
        }

        /// <summary>
        /// Resets the user password.
        /// It can only be executed by users with user or complete admin rights.
        /// The Extended Attribute "Exchangepassword" is set to force the user to change the password at the next login.
        /// For authentication module configurations that are of type "cyravik.AuthenticationModule.Api", the password is made unusable and the sessions are terminated.
        /// </summary>
        /// <param name="userId">The user's object id.</param>
        internal void ResetUserPassword(int userId)
        {
            // These flags are set from the user's authentication configuration and later decide
            // mailing, API handling and session termination.
            bool terminateSessions = false;
            int authenticationConfigurationId = 0;
            bool isAPIModule = false;
            bool isStandardType = false;

            // Session.Get returns null for an unknown id, which the next check reports as not
            // found.
            var user = Session.Get<Objects>(userId);

            // Check if user exists.
            if (user == null || user.Objecttype != (int)dvObjectType.User || user.Deleteflag > (int)dvDeleteFlag.NOTDELETED)
            {
                var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "ResetUserPassword", "ResetUserPassword_ObjectNotFoundException");
                throw new ObjectNotFoundException(ActiveUserSession.Userloginname, tmpMessage);
            }

            // Check if user is alowed to access this system. Only Global-Admin may use other systemreferences.
            if (!ActiveUserSession.IsGlobalAdmin && ActiveUserSession.Systemreference > 1)
            {
                // For these callers the target user must be in the caller's own system.
                if (ActiveUserSession.Systemreference != user.Systemreference)
                {
                    var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "ResetUserPassword", "ResetUserPassword_InvalidSystemReferenceException");
                    throw new InvalidSystemReferenceException(ActiveUserSession.Userloginname, tmpMessage);
                }
            }

            // Check if user has necessary rights to proceed.
            if (!ActiveUserSession.IsGlobalAdmin)
            {
                // Check if user has change rights.
                AccessRights userRights = Business.RuleBasedSecurity.GetAccessRightsForObject(userId, out user);
                // The caller must hold at least the rights value 32 on the user. The out parameter
                // above also replaces user with the object returned by the rights check.
                if (!userRights.HasAtLeast(new AccessRights(32)))
                {
                    var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "ResetUserPassword", "ResetUserPassword_InsufficientAccessRightsException");
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, tmpMessage);
                }
            }

            // Looks up the registered system by the target user's system reference. Its group ids
            // and password settings drive the rest of the reset.
            var registeredSystem = Business.RegisteredSystemsManagement.RegisteredSystemsList[user.Systemreference];
            // Check if user has any admin rights.
            if (ActiveUserSession.IsAdmin != 1)
            {
                // && binds tighter than ||, so each admin group pairs with its own flag. Users in
                // the plain admin group can never be reset by non-full admins. Users in the other
                // admin groups can be reset only by callers holding the matching admin flag.
                if (registeredSystem.Admingroup == user.Parentobject
                    || registeredSystem.Importgroup == user.Parentobject && ActiveUserSession.IsImportAdmin != 1
                    || registeredSystem.Deleteadmingroup == user.Parentobject && ActiveUserSession.IsBatchDeletionAdmin != 1
                    || registeredSystem.Workflowadmingroup == user.Parentobject && ActiveUserSession.IsWorkflowAdmin != 1
                    || registeredSystem.Constraintsadmingroup == user.Parentobject && ActiveUserSession.IsConstraintsAdmin != 1
                    || registeredSystem.Rightsadmingroup == user.Parentobject && ActiveUserSession.IsRightsAdmin != 1
                    || registeredSystem.Workflowrolesadmingroup == user.Parentobject && ActiveUserSession.IsWorkflowRolesAdmin != 1
                    )
                {
                    var tmpMessage = LocalizedMessageHelper.GetMessage(ActiveUserSession, "ResetUserPassword", "ResetUserPassword_InsufficientAdminRightsException");
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, tmpMessage);
                }
            }

            // Set to yesterday, so the exchange date is already past when the user next logs in.
            DateTime? exchangePass = DateTime.Now.Date.AddDays(-1);

            // Without an AuthenticationConfigurationId attribute the id stays 0 and both module
            // flags stay false, so the user is handled as neither Standard nor API.
            Objecttypedefinition userAuthModuleConfigIdObjTypeDef = Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(user.Objecttype, "AuthenticationConfigurationId", true);
            if (user.ExNA.Keys.Contains(userAuthModuleConfigIdObjTypeDef))
            {
                authenticationConfigurationId = (int)((Extendedattributes)user.ExNA[userAuthModuleConfigIdObjTypeDef]).Value;

                var availableAmConfigurations = new Services.AuthenticationModule.BusinessAuthenticationModuleManagement(this.Session).AllAuthenticationModuleConfigurations;

                // The two flags test whether the user's configuration id belongs to a
                // configuration of the Standard or of the Api module class.
                isStandardType = availableAmConfigurations.Where(m => m.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Standard")).Select(m => m.Configurationid).Contains(authenticationConfigurationId);
                isAPIModule = availableAmConfigurations.Where(m => m.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Api")).Select(m => m.Configurationid).Contains(authenticationConfigurationId);
            }

            // Remove all sessions of the user
            new BusinessSessionManagement(this.Session).RemoveAllSessionsForUser(user);

            string passwordHash = null;
            // With Mailnewuserpassword 0 the system's default password is hashed and stored.
            // Otherwise a password of 8 to 15 characters is generated, with at least one letter,
            // one capital, one digit and one special character.
            if (registeredSystem.Mailnewuserpassword == 0)
            {
                // Use default password of the system.
                passwordHash = CryptoHelper.ConvertPasswordToHash(registeredSystem.Defaultpassword);
            }
            else
            {
                // Generate a new one!
                var standardPasswordGenerator = new PasswordGenerator(minimumLengthPassword: 8,
                                                                                     maximumLengthPassword: 15,
                                                                                     minimumAlphabetCharacters: 1,
                                                                                     minimumCapitalLetters: 1,
                                                                                     minimumDecimalDigits: 1,
                                                                                     minimumSpecialChars: 1);

                var generatedPassword = standardPasswordGenerator.Generate();

                // The generated password is mailed only to users of the Standard module. For other
                // users this method passes it on nowhere else.
                if (isStandardType)
                    Business.MailNewUserPassword.SendNewPasswordInfoMail(user, generatedPassword);

                passwordHash = CryptoHelper.ConvertPasswordToHash(generatedPassword);
            }

            // API accounts get an unusable password and their sessions are terminated
            if (isAPIModule)
            {
                // A null exchange date clears the forced change for API accounts, and the stored
                // hash replaces whichever hash was chosen above.
                exchangePass = null;
                passwordHash = Guid.NewGuid().ToString(); // Take a "random" string as password hash. This will not allow a user to login
                terminateSessions = true;
            }

            // Walks every attribute definition of the user type but touches only Password and
            // ExchangePassword. An existing attribute is updated in place; a missing one is added
            // to the string or datetime collection.
            var userExtendedattributesTd = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(user.Objecttype, true);
            foreach (var objTypeDef in userExtendedattributesTd)
            {
                switch (objTypeDef.Objecttypedefinitionid)
                {
                    case (int)dvStandardField.Password:
                        if (user.ExA.ContainsKey(objTypeDef.Objecttypedefinitionid))
                            ((Extendedattributes)user.ExSA[objTypeDef]).Value = passwordHash;
                        else
                        {
                            user.ExSA.Add(objTypeDef, new Extendedstringattributes()
                            {
                                Object = user,
                                Objecttypedefinition = objTypeDef,
                                Value = passwordHash
                            });
                        }
                        break;
                    case (int)dvStandardField.ExchangePassword:
                        if (user.ExA.ContainsKey(objTypeDef.Objecttypedefinitionid))
                            ((Extendedattributes)user.ExDA[objTypeDef]).Value = exchangePass;
                        else
                        {
                            user.ExDA.Add(objTypeDef, new Extendeddatetimeattributes()
                            {
                                Object = user,
                                Objecttypedefinition = objTypeDef,
                                Value = exchangePass
                            });
                        }
                        break;
                    default:
                        break;
                }
            }

            // Persists the changed attributes together with the user.
            Session.Update(user);

            // terminateSessions is set only for API users. Their sessions are removed a second
            // time and the Api plugin for their configuration checks its sessions.
            if (terminateSessions)
            {
                try
                {
                    new BusinessSessionManagement(this.Session).RemoveAllSessionsForUser(user);

                    // The plugin is looked up by the configuration id. Any failure here, including
                    // a missing plugin, is only logged; the password change stays in place and the
                    // event is still logged.
                    var authenticationModulePlugin = StaticObjects.AuthenticationModulePluginInstances[authenticationConfigurationId];
                    if (isAPIModule)
                        ((cyravik.AuthenticationModule.Api.ApiAuthenticationModulePlugin)authenticationModulePlugin).CheckApiSessions();
                }
                catch (Exception ex)
                {
                    aku.ErrorFormat("Error while reseting password for api user {0}. Details:{1}", user.Name, ex.ToString());
                }
            }

            // Records a RESET_PASSWORD event for the user whether or not the API cleanup
            // succeeded.
            EventLogger.LogEvent(Session, user, 0, null, "RESET_PASSWORD", ActiveUserSession, dvEvent.ResetPassword);
        }

        /// <summary>
        /// Merges the ids from each role into one list without duplicates, in the order they are
        /// first seen. For roles A→{3,5} and B→{5,9} it returns {3,5,9}.
        /// </summary>
        internal IList<int> ResolveAssignedRoles(IList<string> workflowRoles)
        {
            IList<int> assignedRoles = new List<int>();

            foreach (var role in workflowRoles)
            {
                // division is done in this way, because it might be necessary in the future to fetch the resolved workflow roles for every role and only takes those of the requested workflow roles
                var dividedAssignedRoles = ResolveAssignedRole(role);

                foreach (var dividedRole in dividedAssignedRoles)
                {
                    if (!assignedRoles.Contains(dividedRole))
                    {
                        assignedRoles.Add(dividedRole);
                    }
                }
            }

            return assignedRoles;
        }

        /// <summary>
        /// Resolves one role name to the ids of objects whose WORKFLOWROLES list holds it exactly,
        /// with the same LIKE-then-split check as the list filter. A null or empty role returns an
        /// empty list, although the attribute definition is still looked up.
        /// </summary>
        internal IList<int> ResolveAssignedRole(string workflowRole)
        {
            IList<int> assignedRole = new List<int>();

            var objectType = this.Business.ObjectTypes.GetObjectType((int)dvObjectType.User);
            var workflowRolesAttrDef = this.Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(objectType, "WORKFLOWROLES", true);

            if (!string.IsNullOrEmpty(workflowRole))
            {
                var workFlowRoleAttributes = Session.CreateCriteria<Extendedstringattributes>()
                                                               .Add(Restrictions.Eq(nameof(Extendedstringattributes.Objecttypedefinition), workflowRolesAttrDef))
                                                               .Add(Restrictions.InsensitiveLike(nameof(Extendedstringattributes.Value), "%" + workflowRole + "%"));

                var matchingWorkflowRoleAttributes = workFlowRoleAttributes.List<Extendedstringattributes>();

                foreach (var wfRoleExSa in matchingWorkflowRoleAttributes)
                {
                    var wfRolesInExSa = ((wfRoleExSa.Value as string) ?? "").ToUpper();

                    var splittedWfRolesInExSa = clsHelper.GetListFromCommaSeparatedString(wfRolesInExSa).ToList();
                    if (splittedWfRolesInExSa.Contains(workflowRole.ToUpper()))
                    {
                        assignedRole.Add(wfRoleExSa.Object.Objectid);
                    }
                }
            }

            return assignedRole;
        }

        /// <summary>
        /// Receives the rows of the getloginallowed function through AliasToBean.
        /// GetUsersAndGroupsList reads only Objectid and Loginallowed.
        /// </summary>
        internal class LoginAllowedBean
        {
            internal int Objectid
            {
                get;
                set;
            }

            internal string Name
            {
                get;
                set;
            }

            internal int Objecttype
            {
                get;
                set;
            }

            internal int Loginallowed
            {
                get;
                set;
            }

            internal int Restrictingobject
            {
                get;
                set;
            }

            internal string Restrictingobjectname
            {
                get;
                set;
            }
        }
    }
}
