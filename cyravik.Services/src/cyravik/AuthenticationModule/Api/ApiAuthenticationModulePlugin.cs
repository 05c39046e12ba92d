/*
 * Keeps one long-lived session for each api user of this authentication module configuration, and
 * logs api users in by name and a GUID password. Init calls CheckApiSessions, which loads the
 * configuration record into _amc and then the module's users into _apiUsers. It then deletes
 * sessions of users no longer in that list, gives each user without a password field a new GUID
 * password through ChangePassword, and creates or updates that user's session. Login checks the
 * name, the stored password and the expiry date. Most other IAuthenticationModule members return
 * fixed values or throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Criterion;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Services.Helper;
using cyravik.Services.UserManagement;
using System.Runtime.Serialization;

namespace cyravik.AuthenticationModule.Api
{
    [AuthenticationModuleInfo(AuthenticationModuleClass = "cyravik.AuthenticationModule.Api", AuthenticationModuleName = "Api", AuthenticationModuleDescription = "Provides logon functionality for api calls")]
    partial class ApiAuthenticationModulePlugin : IAuthenticationModule
    {
        /// <summary>
        /// Set by Init; its SystemReferenceId is used to look up users by name in Login and
        /// ChangePassword.
        /// </summary>
        private AuthenticationModuleConfig _config;
        /// <summary>
        /// Users returned by GetAllUsers, refilled on each CheckApiSessions run; used to decide
        /// which existing sessions to drop.
        /// </summary>
        private List<Objects> _apiUsers;
        /// <summary>
        /// Configuration record whose id equals the host's configuration id. GetAllUsers,
        /// GetDummyUsersession and UpdateOrCreateApiUserSession all read it, so CheckApiSessions
        /// must fill it first.
        /// </summary>
        private Authenticationmoduleconfiguration _amc;

        /// <summary>
        /// A boolean setting (FieldType "B"). It is handed to the session management when
        /// UpdateOrCreateApiUserSession builds an api session.
        /// </summary>
        [AuthenticationModuleConfigurationValue(
            FieldId = 1,
            FieldName = "UseDvImportContext",
            FieldDescription = "Api user has the same rights as an import user",
            FieldPrompt = "Extended rights (like Import)",
            FieldType = "B",
            Position = 0,
            Required = false,
            Visible = true
        )]
        public bool UseDvImportContext { get; set; }

        /// <summary>
        /// AuthenticationModuleHost must already be set, because CheckApiSessions reads its
        /// configuration id and its log.
        /// </summary>
        public void Init(AuthenticationModuleConfig config)
        {
            _config = config;
            CheckApiSessions();
        }

        /// <summary>
        /// Steps run in a fixed order, because each step needs the result of the one before. The
        /// configuration must be read before the users, and the users before any session cleanup or
        /// creation. Each step uses its own unit of work.
        /// </summary>
        public void CheckApiSessions()
        {

            var uow = new UnitOfWork(null);

            // get Configuration
            UnitOfWorkHelpers.Run(uow, (session) =>
            {
                // Picks the first stored configuration whose id matches the host's configuration
                // id.
                _amc = new Services.AuthenticationModule.BusinessAuthenticationModuleManagement(session)
                    .AllAuthenticationModuleConfigurations
                    .FirstOrDefault(amc => amc.Configurationid == AuthenticationModuleHost.AuthenticationModuleConfigurationId);
            }, System.Data.IsolationLevel.ReadUncommitted);

            // get users
            _apiUsers = GetAllUsers();

            // cleanup sessions of not existing user
            uow = new UnitOfWork(null);
            // A session is deleted when its user is not among _apiUsers. For example, a user
            // removed from the module's users loses its api session here.
            UnitOfWorkHelpers.Run(uow, (session) =>
            {
                var sesion = new Services.UserManagement.BusinessSessionManagement(session);

                // Only sessions that belong to this module's configuration are examined.
                var existingSessions = sesion.GetSessionsForAuthenticationModuleConfiguration(_amc.Configurationid);
                foreach(Usersessions us in existingSessions)
                {
                    if(!_apiUsers.Exists(u => u.Objectid == us.User)) sesion.DeleteSession(Guid.Parse(us.Sessionguid));
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            // check or create necessary sessions
            foreach (Objects u in _apiUsers)
            {
                // A user with no string attribute of definition id 1 gets a password before its
                // session is built.
                if (!PasswordFieldExists(u))
                {   // passwort does not exist

                    // clear password / new random value
                    string oldPassword = null;
                    // Builds the same Username/Password form that clients receive, fills it for
                    // this user and adds a NEWPASSWORD value. That way the change goes through
                    // ChangePassword's normal checks.
                    AuthenticationInformation apiAI = GetAuthenticationInformation(0, "en-GB");
                    apiAI.Values.FirstOrDefault(aiv => aiv.FieldName.ToUpper() == "USERNAME").FieldValueString = u.Name;
                    // The old password is null. A fresh GUID can never equal it, so
                    // ChangePassword's identical-password check does not reject it.
                    apiAI.Values.FirstOrDefault(aiv => aiv.FieldName.ToUpper() == "PASSWORD").FieldValueString = oldPassword;
                    // A new random GUID passes ChangePassword's Guid.TryParse check.
                    apiAI.Values.Add(new AuthenticationInformationValue { FieldId = 3, FieldName = "NEWPASSWORD", FieldType = "S", FieldValueString = Guid.NewGuid().ToString(), Position = 2 });

                    ChangePassword(apiAI);
                }

                // Each user is handled on its own. A failure is logged, and that user's session is
                // removed, so the loop goes on with the next user.
                try
                {
                    dtoUsersessions api_usersession_data = UpdateOrCreateApiUserSession(u);
                }
                catch(Exception ex)
                {
                    AuthenticationModuleHost.Log.ErrorFormat("ApiAuthenticationModulePlugin: Could not check session for user {0}. Details:{1}", u.Name, ex.Message);
                    // Deletes at most one session: the first one of this configuration that
                    // belongs to the failing user.
                    UnitOfWorkHelpers.Run(uow, (session) =>
                    {
                        var sesion = new Services.UserManagement.BusinessSessionManagement(session);
                        Usersessions toDel = sesion.GetSessionsForAuthenticationModuleConfiguration(_amc.Configurationid).FirstOrDefault(s => s.User == u.Objectid);
                        if(toDel != null)
                        {
                            sesion.DeleteSession(Guid.Parse(toDel.Sessionguid));
                        }
                    }, System.Data.IsolationLevel.ReadUncommitted);
                }
            }
        }

        /// <summary>
        /// Does nothing; sessions created by CheckApiSessions stay in place.
        /// </summary>
        public void UnInit()
        {
        }

        /// <summary>
        /// Supplies the configuration id and the logger used throughout this class.
        /// </summary>
        public IAuthenticationModuleHost AuthenticationModuleHost { get; set; }

        /// <summary>
        /// Normal login: an expired account is rejected.
        /// </summary>
        public AuthenticationUserLogin Login(AuthenticationInformation loginInformation)
        {
            return Login(loginInformation, false);
        }

        /// <summary>
        /// An api user logs in with its name and the GUID password that ChangePassword stored (not
        /// hashed; compared ignoring case, as ChangePassword compares it). An expired account is let
        /// through only for a password change.
        /// </summary>
        public AuthenticationUserLogin Login(AuthenticationInformation loginInformation, bool isChangePasswordPurpose)
        {
            // Field names are matched ignoring case. A missing field gives null rather than an
            // exception.
            string username = loginInformation.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME")?.FieldValueString;
            string password = loginInformation.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "PASSWORD")?.FieldValueString;

            // Stays null when the username is empty or no user is found, so the caller gets null
            // instead of an exception.
            AuthenticationUserLogin aul = null;
            var uow = new UnitOfWork(null);
            UnitOfWorkHelpers.Run(uow, session =>
            {
                Objects user = string.IsNullOrEmpty(username) ? null : new BusinessUserManagement(session).GetUser(_config.SystemReferenceId, username);
                if (user == null)
                    return;

                // Takes the first string attribute named PASSWORD; a non-string value becomes
                // null.
                string stored = user.ExSA.Values.Where(esa => esa.Objecttypedefinition.Fieldname.ToUpper() == "PASSWORD").Select(esa => esa.Value as string).FirstOrDefault();
                // Without an EXPIREDATE attribute the date falls back to 1 Jan 1900. Such an
                // account counts as expired, unless isChangePasswordPurpose is true.
                DateTime expDate = user.ExDA.Values.Where(eda => eda.Objecttypedefinition.Fieldname.ToUpper() == "EXPIREDATE").Select(eda => (DateTime?)eda.Value).FirstOrDefault() ?? new DateTime(1900, 1, 1);

                // The password check comes before the expiry check. A wrong password therefore
                // reports an invalid login even on an expired account.
                if (string.IsNullOrEmpty(stored) || !string.Equals(stored, password, StringComparison.OrdinalIgnoreCase))
                {
                    var message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = loginInformation.UiCulture }, "UserLogin", "UserLogin_InvalidUserLoginException");
                    throw new InvalidUserLoginException(username, message);
                }
                // Expiry is reached at the stored instant itself: now >= expDate rejects the
                // login.
                if (DateTime.Now >= expDate && !isChangePasswordPurpose)
                {
                    var message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = loginInformation.UiCulture }, "UserLogin", "UserLogin_AccountExpiredException", expDate);
                    throw new AccountExpiredException(username, message);
                }

                // The user already exists here, so CreateUserIfNotFound is false and no extra
                // properties are passed.
                aul = new AuthenticationUserLogin()
                {
                    Username = user.Name,
                    CreateUserIfNotFound = false,
                    UserProperties = new List<dvObjectProperty>(),
                    Userid = user.Objectid
                };
            }, System.Data.IsolationLevel.ReadUncommitted);
            return aul;
        }

        /// <summary>
        /// Returns its input unchanged; ReactivationSupported reports false.
        /// </summary>
        public AuthenticationUserLogin Reactivate(AuthenticationUserLogin reactivationInformation)
        {
            return reactivationInformation;
        }

        /// <summary>
        /// Sets a new GUID password and moves the expiry date forward. The new password must parse
        /// as a GUID and must differ from the old one. If a password is already stored, the old one
        /// must match it, ignoring case. The result stays null, so callers receive null.
        /// </summary>
        public AuthenticationUserLogin ChangePassword(AuthenticationInformation changePasswordInformation)
        {
            bool foundPasswordField = false;
            bool foundExpireDateField = false;

            IList<AuthenticationInformationValue> values = changePasswordInformation.Values;
            AuthenticationUserLogin alResult = null;
            Objects oResult = null;


            AuthenticationInformationValue aiUserName = values.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME");
            AuthenticationInformationValue aiPassword = values.FirstOrDefault(x => x.FieldName.ToUpper() == "PASSWORD");
            AuthenticationInformationValue aiNewPassword = values.FirstOrDefault(x => x.FieldName.ToUpper() == "NEWPASSWORD");

            string newPassword = aiNewPassword == null ? null : aiNewPassword.FieldValueString;
            string username = aiUserName == null ? null : aiUserName.FieldValueString;
            string oldPassword = aiPassword == null ? null : aiPassword.FieldValueString;

            Guid newGuid;

            // A missing value or a non-GUID value, for example "secret", is rejected before the
            // database is touched.
            if (newPassword == null || !Guid.TryParse(newPassword, out newGuid))
            {
                throw new AuthenticationModuleApiChangePasswordException();
            }

            // This comparison is case-sensitive, unlike the stored-password check below.
            if(newPassword == oldPassword)
            {
                throw new AuthenticationModuleApiChangePasswordException("Old and new password are identical / Neues und altes Passwort sind gleich");
            }

            var uow = new UnitOfWork(null);


            UnitOfWorkHelpers.Run(uow, (session) =>
            {

                BusinessUserManagement userManagement = new Services.UserManagement.BusinessUserManagement(session);
                // An unknown username throws the same exception as a bad password.
                Objects un = userManagement.GetUser(_config.SystemReferenceId, username);

                if(un == null)
                {
                    throw new AuthenticationModuleApiChangePasswordException();
                }

                // Updates every string attribute named Password that belongs to this user. The
                // edit stamp records the user itself as the editor.
                foreach (Extendedstringattributes esa in un.ExSA.Values)
                {
                    if (esa.Object.Objectid == un.Objectid && esa.Objecttypedefinition.Fieldname.ToLower() == "Password".ToLower())
                    {
                        string currentPassword = esa.Value == null ? null : esa.Value.ToString();
                        // An empty or missing stored password allows the change without any old
                        // password. That is the path CheckApiSessions takes when a user has no
                        // password yet.
                        if (!string.IsNullOrEmpty(currentPassword) &&
                            !string.Equals(currentPassword, oldPassword, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new AuthenticationModuleApiChangePasswordException();
                        }

                        esa.Value = newPassword;

                        un.Useredited = un.Objectid;
                        un.Editedusername = un.Name;
                        un.Dateedited = DateTime.Now;
                        foundPasswordField = true;
                    }
                }



                // The expiry date is always pushed out by a fixed span, whatever the previous
                // value was.
                foreach (Extendeddatetimeattributes esa in un.ExDA.Values)
                {
                    if (esa.Object.Objectid == un.Objectid && esa.Objecttypedefinition.Fieldname.ToLower() == "ExpireDate".ToLower())
                    {
                        // 36000 days is about 98.5 years. Today plus this interval becomes the new
                        // expire date.
                        int nNewExpireInterval = 36000;
                        esa.Value = DateTime.Today.AddDays(nNewExpireInterval);
                        foundExpireDateField = true;
                    }
                }

                // Changes are written only when both a password and an expire date attribute were
                // found. Otherwise the changed values are not explicitly updated or flushed.
                if (foundPasswordField & foundExpireDateField)
                {
                    session.Update(un);
                    session.Flush();
                }

            }, System.Data.IsolationLevel.ReadUncommitted);

            return alResult;
        }

        /// <summary>
        /// clientType is not used; every client gets the same two fields. culture must be a name
        /// that CultureInfo accepts, such as "en-GB". Field labels come from the standard
        /// authentication module's resource strings.
        /// </summary>
        public AuthenticationInformation GetAuthenticationInformation(int clientType, String culture)
        {
            var resMan = cyravik.Services.Resources.Plugins.StandardAuthenticationModulePlugin.ResourceManager;
            var ci = new System.Globalization.CultureInfo(culture);

            var result = new AuthenticationInformation
            {
                Values = new List<AuthenticationInformationValue>
                {
                    new AuthenticationInformationValue
                    {
                        // Username is at Position 0 and Password at 1. CheckApiSessions appends
                        // NEWPASSWORD at Position 2.
                        FieldId = 1,
                        FieldName = "Username",
                        FieldDescription = resMan.GetString("UsernameFieldDescription", ci),
                        FieldPrompt = resMan.GetString("UsernameFieldPrompt",ci),
                        FieldType = "S",
                        Position = 0,
                        Required = true,
                        Visible = true
                    },
                    new AuthenticationInformationValue
                    {
                        FieldId = 2,
                        FieldName = "Password",
                        FieldDescription = resMan.GetString("PasswordFieldDescription",ci),
                        FieldPrompt = resMan.GetString("PasswordFieldPrompt",ci),
                        FieldType = "S",
                        Position = 1,
                        Required = true,
                        Masked = true,
                        Visible = true
                    }
                }
            };
            // The fields are sorted by Position, so their order follows Position rather than the
            // order they were listed in.
            result.Values = result.Values.OrderBy(x => x.Position).ToList();
            return result;
        }

        /// <summary>
        /// Builds a new list on each call, with client types 0 and 1, and no client-side plugin for
        /// either.
        /// </summary>
        public List<SupportedClient> SupportedClients
        {
            get
            {
                var result = new List<SupportedClient>();
                result.Add(new SupportedClient
                {
                    ClientType = 0,
                    ClientSidePluginNeeded = false,
                    ClientSidePluginName = null
                });
                result.Add(new SupportedClient
                {
                    ClientType = 1,
                    ClientSidePluginNeeded = false,
                    ClientSidePluginName = null
                });
                return result;
            }
        }

        public bool AutoLoginSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Reports false, even though CheckApiSessions calls ChangePassword internally.
        /// </summary>
        public bool CanChangePassword
        {
            get { return false; }
        }

        public bool ShowInLoginScreen
        {
            get { return false; }
        }

        public bool ReactivationSupported(int clientType)
        {
            return false;
        }

        /// <summary>
        /// The largest TimeSpan is returned, so these sessions carry no expiry interval from the
        /// module.
        /// </summary>
        public TimeSpan GetSessionExpirationInterval()
        {
            return TimeSpan.MaxValue;
        }

        public int GetSessionDisconnectionInterval()
        {
            return 0;
        }


        public bool UserManagementSupported
        {
            get { return false; }
        }

        public bool RedirectToLoginPage
        {
            get => false;
        }

        /// <summary>
        /// Runs with a system-level dummy session built from _amc's system reference, and returns
        /// this configuration's users, passing 0 as the group argument. Needs _amc to be set.
        /// </summary>
        private List<Objects> GetAllUsers()
        {
            List<Objects> userList = null;
            UnitOfWork uow = new UnitOfWork(GetDummyUsersession(_amc.Systemreference), null, this);
            UnitOfWorkHelpers.RunBusiness(uow, (_session, _business) =>
            {
                userList = _business.UserFunctions.GetUsersByGroupAndAuthenticationConfigurationId(
                                0,
                                _amc.Configurationid).ToList();

                // we rely on _business' default execution context (:= System).
                // It "re-fetches" our current session (uow.session)

            }, System.Data.IsolationLevel.ReadUncommitted);
            return userList;
        }

        /// <summary>
        /// Returns null and logs a warning when the system record is missing or its status is 1 or
        /// 3. Otherwise it builds an unsaved session in the import context, with the system's
        /// import group as both user and group and with admin flags set.
        /// </summary>
        private Usersessions GetDummyUsersession(int systemReference)
        {
            Usersessions userSession = null;
            UnitOfWork uow = new UnitOfWork(null);
            UnitOfWorkHelpers.Run(uow, session =>
            {
                Registeredsystems systemData = session.Get<Registeredsystems>(systemReference);
                if (systemData != null && systemData.Systemstatus != 1 && systemData.Systemstatus != 3)
                {
                    userSession = new Usersessions
                    {
                        CurrentExecutionContext = ExecutionContext.DvImportContext,
                        UiCulture = "en-GB",
                        Systemreference = systemReference,
                        User = systemData.Importgroup,
                        Userloginname = "SYSTEM",
                        Usergroup = systemData.Importgroup,
                        Usergroupname = "SYSTEM",
                        IsImportAdmin = 1,
                        IsAdmin = 1
                    };
                }
                else
                {
                    AuthenticationModuleHost.Log.WarnFormat("ApiAuthenticationModulePlugin:Trying to call BusinessUserFunctions on non existent system {0}", systemReference);
                }
            }, System.Data.IsolationLevel.ReadUncommitted);
            return userSession;
        }

        /// <summary>
        /// Works in two units of work. The first loads and checks the user; the second creates or
        /// updates the session. The checks, in order, are: a password attribute exists; the user's
        /// ALLOWLOGIN is present and true; the group's ALLOWLOGIN is absent or true; a free session
        /// remains; the password parses as a GUID. Any failure throws. On success the stored
        /// session is mapped to a dto.
        /// </summary>
        private dtoUsersessions UpdateOrCreateApiUserSession(Objects userObject)
        {

            Usersessions us = null;
            UnitOfWork uow = new UnitOfWork(null);

            Objects oUser = null;
            Objects oGroup = null;
            bool freeSessionsAvailable = false;
            string strGuid = null;

            UnitOfWorkHelpers.Run(uow, (session) =>
            {
                Services.UserManagement.BusinessSessionManagement bsm = new Services.UserManagement.BusinessSessionManagement(session);

                oUser = session.Get<Objects>(userObject.Objectid);
                // The group is the user's parent object.
                oGroup = session.Get<Objects>(oUser.Parentobject);
                freeSessionsAvailable = bsm.GetCurrentAvailableSessionCount(userObject.Systemreference) > 0;

                // Loads the object types of the user and of its group, then picks out the types
                // with id 1 and 2 for the definition lookups.
                int[] otIds = {userObject.Objecttype, oGroup.Objecttype};
                IList<Objecttypes> objecttypes = session
                            .CreateCriteria<Objecttypes>("ot")
                            .Add(Restrictions.In("ot.Objecttypeid", otIds))
                            .SetCacheable(true)
                            .SetCacheMode(CacheMode.Normal)
                            .List<Objecttypes>();
                Objecttypes otUser = objecttypes.Where(x => x.Objecttypeid == 1).FirstOrDefault();
                Objecttypes otGroup = objecttypes.Where(x => x.Objecttypeid == 2).FirstOrDefault();

                IList<Objecttypedefinition> otds = session.CreateCriteria<Objecttypedefinition>("otd")
                    .Add(Restrictions.In("otd.Objecttype", objecttypes.ToList()))
                    .SetCacheable(true)
                    .SetCacheMode(CacheMode.Normal)
                    .List<Objecttypedefinition>();
                Objecttypedefinition otdPassword = otds.Where(x => x.Objecttype == otUser && x.Fieldname.ToUpper() == "PASSWORD").FirstOrDefault();
                Objecttypedefinition otdAllowUserLogin = otds.Where(x => x.Objecttype == otUser && x.Fieldname.ToUpper() == "ALLOWLOGIN").FirstOrDefault();
                Objecttypedefinition otdAllowGroupLogin = otds.Where(x => x.Objecttype == otGroup && x.Fieldname.ToUpper() == "ALLOWLOGIN").FirstOrDefault();

                if (!oUser.ExSA.ContainsKey(otdPassword))
                {
                    LocalizedServerMessage locMessage = LocalizedMessageHelper.GetMessage(new Usersessions { UiCulture = "en-GB" },
                        "UserLogin", "UserLogin_InvalidUserLoginException");
                    throw new InvalidUserLoginException(oUser.Name, locMessage);
                }
                // A user without an ALLOWLOGIN attribute is refused.
                if (!oUser.ExBA.ContainsKey(otdAllowUserLogin) ||
                    !(bool)((Extendedboolattributes)oUser.ExBA[otdAllowUserLogin]).Value)
                {
                    LocalizedServerMessage locMessage = LocalizedMessageHelper.GetMessage(new Usersessions { UiCulture = "en-GB" },
                        "UserLogin", "UserLogin_InvalidUserLoginException");
                    throw new InvalidUserLoginException(oUser.Name, locMessage);
                }
                // A group without an ALLOWLOGIN attribute does not block login; only an explicit
                // false does.
                if (oGroup.ExBA.ContainsKey(otdAllowGroupLogin) &&
                    !(bool)((Extendedboolattributes)oGroup.ExBA[otdAllowGroupLogin]).Value)
                {
                    LocalizedServerMessage locMessage = LocalizedMessageHelper.GetMessage(new Usersessions { UiCulture = "en-GB" },
                        "UserLogin", "UserLogin_InvalidUserLoginException");
                    throw new InvalidUserLoginException(oUser.Name, locMessage);
                }
                // The rejection message carries the user's name and id and the licence's maximum
                // number of concurrent users.
                if (!freeSessionsAvailable)
                {
                    LocalizedServerMessage locMessage = LocalizedMessageHelper.GetMessage(new Usersessions { UiCulture = "en-GB" },
                        "CreateSession", "CreateSession_LoginRejectedException_TooManySessions",
                        oUser.Name, oUser.Objectid, Services.Licensing.LicenseChecker.MaxConcurrentUsers);
                    throw new LoginRejectedException(
                        oUser.Name,
                        locMessage);
                }


                strGuid = ((Extendedstringattributes)oUser.ExSA[otdPassword]).Value.ToString();
                var password = Guid.Empty;
                // The stored password must be a GUID string, for example one set by
                // ChangePassword. Any other text is refused.
                if (!Guid.TryParse(strGuid, out password))
                {
                    LocalizedServerMessage locMessage = LocalizedMessageHelper.GetMessage(new Usersessions { UiCulture = "en-GB" },
                        "UserLogin", "UserLogin_InvalidUserLoginException");
                    throw new InvalidUserLoginException(oUser.Name, locMessage);
                }
                // Guid.ToString() rewrites the value in lower-case hyphenated form. An upper-case
                // or braced stored value therefore reaches the session in one uniform spelling.
                strGuid = password.ToString();

            }, System.Data.IsolationLevel.ReadUncommitted);


            // The session is built with the module instance registered under this configuration's
            // id.
            IAuthenticationModule iam = StaticObjects.AuthenticationModulePluginInstances[_amc.Configurationid];
            UnitOfWorkHelpers.Run(uow, (session) =>
            {
                Services.UserManagement.BusinessSessionManagement bsm = new Services.UserManagement.BusinessSessionManagement(session);

                // The session is created with the import-context flag, an empty string, the
                // normalised GUID and the culture "en-GB".
                us = bsm.UpdateOrCreateApiUserSession(oUser, _amc, iam, UseDvImportContext, string.Empty, strGuid, "en-GB");
            }, System.Data.IsolationLevel.ReadUncommitted);

            return StaticObjects.AutoMapperInstance.Map<dtoUsersessions>(us);
        }


        /// <summary>
        /// Returns true when any key of the user's string attributes has definition id 1.
        /// </summary>
        private bool PasswordFieldExists(Objects u)
        {
            return u.ExSA.Keys.ToList().Exists(otd => otd.Objecttypedefinitionid == 1);
        }

        /// <summary>
        /// Thrown by ChangePassword for every rejected change. Only the identical-password case
        /// carries a message.
        /// </summary>
        public class AuthenticationModuleApiChangePasswordException : Exception
        {
            public AuthenticationModuleApiChangePasswordException()
                : base()
            {

            }

            public AuthenticationModuleApiChangePasswordException(string message)
                : base(message)
            {

            }

            public AuthenticationModuleApiChangePasswordException(string message, Exception inner)
                : base(message, inner)
            {

            }

            /// <summary>
            /// Serialization constructor, passing the stored data on to Exception.
            /// </summary>
            protected AuthenticationModuleApiChangePasswordException(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }
        }
        #region Members of IAuthenticationModule this module does not support

        /// <summary>
        /// Only modules with RedirectToLoginPage log in at an external identity provider.
        /// </summary>
        public Guid InitializeOAuthLogin(int clientType, string culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Part of the redirect-login flow, which this module does not offer because
        /// RedirectToLoginPage is false.
        /// </summary>
        public string GetRedirectToLoginPageUri(Guid contextGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sessions of this module are refreshed by the server, not by the module.
        /// </summary>
        public AuthenticationUserLogin Refresh()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps no per-user state, so it reports success without doing anything.
        /// </summary>
        public bool Logout()
        {
            return true;
        }

        /// <summary>
        /// UserManagementSupported is false, so the user management is not browsed here.
        /// </summary>
        public dvUsermanagementItem GetUsermanagementItem(string id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Browsing is not offered; see UserManagementSupported.
        /// </summary>
        public List<dvUsermanagementItem> GetUsermanagementList(string path, string queryTerm, dvUsermanagementItemType itemType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Browsing is not offered; see UserManagementSupported.
        /// </summary>
        public List<dvUsermanagementItem> GetUsermanagementPaths(string path)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
