/*
 * Implements a login module that checks a user name and password against users stored through
 * NHibernate, and lets users change their password. Login reads the Username and Password values
 * from the submitted form, loads the user for the configured system reference, compares the stored
 * password hash and checks the stored expire date. ChangePassword validates the new password and
 * calls Login in a mode that skips the expiry check to verify the old one. Then, in a second unit
 * of work, it writes the new hash and moves the expire date far ahead.
 * GetAuthenticationInformation describes the form fields clients send, and the remaining members
 * report fixed capabilities and session intervals or refuse unsupported operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Security;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

using System.Security.Principal;
using System.DirectoryServices.ActiveDirectory;
using System.Security.AccessControl;

using cyravik.Contract.Common;
using mcs = cyravik.Contract.Configuration;
using dws = cyravik.Services;
using dd = cyravik.Data;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Services.UserManagement;
using cyravik.Services.Helper;
using cyravik.Data.Dal;
using NHibernate.Exceptions;
using NHibernate.Util;
using Npgsql;
using cyravik.Contract.Exceptions;
using cyravik.Services.Helper.PasswordHelper;
using cyravik.Services.Common;


namespace cyravik.AuthenticationModule.Standard
{
    /// <summary>
    /// The attribute supplies the module's class, display name and description.
    /// </summary>
    [AuthenticationModuleInfo(AuthenticationModuleClass = "cyravik.AuthenticationModule.Standard", AuthenticationModuleName = "Standard", AuthenticationModuleDescription = "Provides standard logon functionality")]
    internal class StandardAuthenticationModulePlugin : IAuthenticationModule
    {
        #region IAuthenticationModule Members
        /// <summary>
        /// Set by Init and must be set before Login or ChangePassword, both of which pass its
        /// SystemReferenceId to the user lookup.
        /// </summary>
        private AuthenticationModuleConfig _config;


        /// <summary>
        /// Both settings count minutes, and 0 selects the defaults in GetSessionExpirationInterval
        /// and GetSessionDisconnectionInterval.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 1, FieldName = "SessionExpirationInterval", FieldDescription = "After this timespan passed by the session will be deleted", FieldPrompt = "Session expires(minutes)", FieldType = "N", Position = 0, Required = false, Visible = true)]
        public int SessionExpirationInterval { get; set; }

        [AuthenticationModuleConfigurationValue(FieldId = 2, FieldName = "SessionDisconnectionInterval", FieldDescription = "After this timespan passed by the session will be disconnected", FieldPrompt = "Session disconnects(minutes)", FieldType = "N", Position = 1, Required = false, Visible = true)]
        public int SessionDisconnectionInterval { get; set; }

        public void Init(AuthenticationModuleConfig config)
        {
            _config = config;
        }

        public void UnInit()
        {

        }

        public IAuthenticationModuleHost AuthenticationModuleHost { get; set; }
        #endregion

        public AuthenticationUserLogin Login(AuthenticationInformation loginInformation)
        {

            // Delegates with the expiry check enabled, so an expired account is refused.
            return this.Login(loginInformation, false);
        }

        public AuthenticationUserLogin Login(AuthenticationInformation loginInformation, bool isChangePasswordPurpose = false)
        {
            // Field names are matched case-insensitively by upper-casing. If several values share
            // a name, only the first counts, and a missing field leaves the string null.
            AuthenticationInformationValue authenticationInformationValueUsername = loginInformation.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME");
            AuthenticationInformationValue authenticationInformationValuePassword = loginInformation.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "PASSWORD");

            string username = authenticationInformationValueUsername?.FieldValueString;
            string password = authenticationInformationValuePassword?.FieldValueString;

            // Null and empty names are rejected before any database access, with the same
            // localized message used later for a wrong password.
            if (string.IsNullOrEmpty(username))
            {
                var message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = loginInformation.UiCulture }, "UserLogin", "UserLogin_InvalidUserLoginException");
                throw new Contract.Exceptions.InvalidUserLoginException(username, message);
            }

            // Names containing a backslash are refused with their own localized message.
            if (username != null && username.IndexOf("\\") >= 0)
            {
                var message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = loginInformation.UiCulture }, "UserLogin", "UserLogin_InvalidUserLoginException_NoDirectLoginAllowed");
                throw new Contract.Exceptions.InvalidUserLoginException(username, message);
            }

            // Stays null when no user matches the name, so an unknown user yields null rather than
            // an exception. ChangePassword tests for that null.
            AuthenticationUserLogin aul = null;
            var uow = new UnitOfWork(null);
            // The lambda runs with a session at ReadUncommitted isolation and reports its result
            // through the captured aul.
            UnitOfWorkHelpers.Run(uow, session =>
            {
                var userManagement = new BusinessUserManagement(session);
                var sessionManagement = new BusinessSessionManagement(session);

                var user = userManagement.GetUser(this._config.SystemReferenceId, username);

                if (user != null)
                {
                    var userParent = session.Get<Objects>(user.Parentobject);

                    bool correctPw = false;
                    // Default for users without an expiredate value. Because it lies in the past,
                    // such a user with a correct password is treated as expired unless
                    // isChangePasswordPurpose is set.
                    DateTime expDate = new DateTime(1900, 1, 1);

                    // Scans the user's string attribute values for this object's password entry
                    // and compares its stored text with the hash of the submitted password. Any
                    // matching entry sets correctPw.
                    foreach (var key in user.ExSA.Values)
                    {
                        if (key.Object.Objectid == user.Objectid && key.Objecttypedefinition.Fieldname.ToLower() == "password")
                        {
                            if (key.Value.ToString() == CryptoHelper.ConvertPasswordToHash(password))
                            {
                                correctPw = true;
                            }
                        }
                    }

                    // Takes the date from this object's expiredate attribute; if several match,
                    // the last one read wins.
                    foreach (var key in user.ExDA.Values)
                    {
                        if (key.Object.Objectid == user.Objectid && key.Objecttypedefinition.Fieldname.ToLower() == "expiredate")
                        {
                            expDate = (DateTime)key.Value;
                        }
                    }

                    if (correctPw)
                    {
                        // Example: with an expire date of yesterday, DateTime.Now >= expDate
                        // holds, so a normal login throws AccountExpiredException with the date in
                        // its message. The change-password call falls through and still builds a
                        // login. Equal times also count as expired.
                        if (correctPw && DateTime.Now >= expDate)
                        {
                            if (!isChangePasswordPurpose)
                            {
                                var message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = loginInformation.UiCulture }, "UserLogin", "UserLogin_AccountExpiredException", expDate);
                                throw new AccountExpiredException(username, message);
                            }
                        }
                    }
                    else
                    {
                        // A wrong password and a missing password attribute both end here, with
                        // the same message as an empty name.
                        var message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = loginInformation.UiCulture }, "UserLogin", "UserLogin_InvalidUserLoginException");
                        throw new Contract.Exceptions.InvalidUserLoginException(username, message);
                    }

                    // The result carries the stored user name rather than the typed one, plus an
                    // empty property list. CreateUserIfNotFound is false because the user was
                    // found.
                    aul = new AuthenticationUserLogin()
                    {
                        Username = user.Name,
                        CreateUserIfNotFound = false,
                        UserProperties = new List<dvObjectProperty>(),
                        Userid = user.Objectid

                    };
                }
            }, System.Data.IsolationLevel.ReadUncommitted);
            return aul;
        }

        public AuthenticationUserLogin Reactivate(AuthenticationUserLogin reactivationInformation)
        {
            // The incoming login is returned unchanged, with no lookup.
            return reactivationInformation;
        }

        public AuthenticationUserLogin ChangePassword(AuthenticationInformation changePasswordInformation)
        {
            bool foundPasswordField = false;
            bool foundExpireDateField = false;

            var changePasswordValues = changePasswordInformation.Values;

            AuthenticationUserLogin aul = null;

            AuthenticationInformationValue authenticationInformationValueUsername = changePasswordValues.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME");
            AuthenticationInformationValue authenticationInformationValuePassword = changePasswordValues.FirstOrDefault(x => x.FieldName.ToUpper() == "PASSWORD");
            AuthenticationInformationValue authenticationInformationValueNewPassword = changePasswordValues.FirstOrDefault(x => x.FieldName.ToUpper() == "NEWPASSWORD");

            string newPassword = authenticationInformationValueNewPassword?.FieldValueString;
            string username = authenticationInformationValueUsername?.FieldValueString;
            string password = authenticationInformationValuePassword?.FieldValueString;

            // Only a missing new password is stopped here; an empty string goes on to the strength
            // check.
            if (newPassword == null)
            {
                throw new AuthenticationModuleStandardChangePasswordException();
            }

            // The new password must pass PasswordStrengthChecker, called with 8 as its second
            // argument, before the old password is verified.
            if (!PasswordStrengthChecker.IsStrongPassword(newPassword, 8))
            {
                throw new AuthenticationModuleStandardWeakPasswordException("Weak password/Zu einfaches Passwort");
            }

            // Compared as plain text with the submitted old password, before that old password is
            // checked.
            if (newPassword == password)
            {
                throw new AuthenticationModuleStandardIdentPasswordException("Old and new password are identical / Neues und altes Passwort sind gleich");
            }

            // Verifies user name and old password in its own unit of work. Passing true lets an
            // expired account through, since this method gives it a new expire date. Login throws
            // for a wrong password and returns null for an unknown user.
            aul = this.Login(changePasswordInformation, true);
            if (aul == null)
            {
                throw new AuthenticationModuleStandardChangePasswordException("Error changing password / Fehler beim Ändern des Passwortes");
            }

            // A second unit of work reloads the user, so the changes are made on an entity of this
            // session rather than the one Login read.
            var uow = new UnitOfWork(null);
            UnitOfWorkHelpers.Run(uow, session =>
            {
                var userManagement = new BusinessUserManagement(session);

                // Looked up by the name Login returned, which is the stored user name.
                var user = userManagement.GetUser(this._config.SystemReferenceId, aul.Username);

                if (user == null)
                {
                    throw new AuthenticationModuleStandardChangePasswordException();
                }

                foreach (var key in user.ExSA.Values)
                {
                    if (key.Object.Objectid == user.Objectid && key.Objecttypedefinition.Fieldname.ToLower() == "Password".ToLower())
                    {
                        // Only the hash is stored. The edit stamp names the user as editor of
                        // their own record.
                        key.Value = CryptoHelper.ConvertPasswordToHash(newPassword);

                        user.Useredited = user.Objectid;
                        user.Editedusername = user.Name;
                        user.Dateedited = DateTime.Now;

                        foundPasswordField = true;
                    }
                }

                foreach (var key in user.ExDA.Values)
                {
                    if (key.Object.Objectid == user.Objectid && key.Objecttypedefinition.Fieldname.ToLower() == "ExpireDate".ToLower())
                    {
                        // The new expire date is 36000 days after midnight today, since
                        // DateTime.Today has no time part.
                        var tageTillExpire = 36000;
                        key.Value = DateTime.Today.AddDays(tageTillExpire);

                        foundExpireDateField = true;
                    }
                }

                // A user without an expire date value counts as expired at login, so the value is
                // added here.
                if (foundPasswordField && !foundExpireDateField)
                {
                    // The definition is found by the user's object type and the name ExpireDate.
                    // The added value uses the same 36000-day offset as the update above.
                    var expireDateDefinition = new BusinessConnector(session).ObjecttypeDefinition.GetObjectTypeDefinitionByName(user.Objecttype, "ExpireDate");
                    user.ExDA.Add(expireDateDefinition, new Extendeddatetimeattributes { Object = user, Objecttypedefinition = expireDateDefinition, Value = DateTime.Today.AddDays(36000) });
                    foundExpireDateField = true;
                }

                // The user is saved only when both a password and an expire date value were found.
                // Otherwise nothing is written and the change is reported as an error.
                if (foundPasswordField && foundExpireDateField)
                {
                    // Update followed by Flush writes the new hash, the edit stamp and the expire
                    // date within this unit of work.
                    session.Update(user);
                    session.Flush();
                }
                else
                {
                    throw new AuthenticationModuleStandardChangePasswordException("Error changing password / Fehler beim Ändern des Passwortes");
                }

            }, System.Data.IsolationLevel.ReadUncommitted);

            // Returns the login built during verification, not one built from the reloaded user.
            return aul;
        }

        public AuthenticationInformation GetAuthenticationInformation(int clientType, string culture)
        {
            var rmgr = cyravik.Services.Resources.Plugins.StandardAuthenticationModulePlugin.ResourceManager;
            // An unknown culture name makes the CultureInfo constructor throw before any field is
            // built.
            var cultureInfo = new System.Globalization.CultureInfo(culture);

            var authenticationInformation = new AuthenticationInformation()
            {
                Values = new List<AuthenticationInformationValue>()
                {
                       new AuthenticationInformationValue() {
                        // The names Username and Password match the fields Login and
                        // ChangePassword search for, ignoring case. Field ids skip 3 and positions
                        // skip 2.
                        FieldId = 1,
                        FieldName = "Username",
                        FieldDescription = rmgr.GetString("UsernameFieldDescription", cultureInfo),
                        FieldPrompt= rmgr.GetString("UsernameFieldPrompt", cultureInfo),
                        FieldType = "S",
                        Position = 0,
                        Required = true,
                        Visible = true},
                    new AuthenticationInformationValue() {
                        FieldId = 2,
                        FieldName = "Password",
                        FieldDescription = rmgr.GetString("PasswordFieldDescription", cultureInfo),
                        FieldPrompt = rmgr.GetString("PasswordFieldPrompt", cultureInfo),
                        FieldType = "S",
                        Position = 1,
                        Required = true,
                        Masked = true,
                        Visible = true},
                    new AuthenticationInformationValue() {
                        FieldId = 4,
                        FieldName = "Rememberme",
                        FieldDescription = rmgr.GetString("RememberMeFieldDescription", cultureInfo),
                        FieldPrompt = rmgr.GetString("RememberMeFieldPrompt", cultureInfo),
                        FieldType = "B",
                        Position = 3,
                        Required = false,
                        Visible = true,
                        IsReactivationTokenIndicator = true},
                    new AuthenticationInformationValue() {
                        FieldId = 5,
                        FieldName = "Reactivationtoken",
                        FieldDescription = rmgr.GetString("ReactivationtokenFieldDescription", cultureInfo),
                        FieldPrompt = rmgr.GetString("ReactivationtokenFieldPrompt", cultureInfo),
                        FieldType = "S",
                        Position = 4,
                        Required = false,
                        IsReactivationToken = true,
                        Visible = false
                    }
                }
            };
            // Sorting by Position fixes the order clients receive; here it yields Username,
            // Password, Rememberme, Reactivationtoken.
            authenticationInformation.Values = authenticationInformation.Values.OrderBy(x => x.Position).ToList();

            return authenticationInformation;
        }

        public List<SupportedClient> SupportedClients
        {
            get
            {
                // A new list is built on each read, so a caller changing it does not affect later
                // reads.
                var supportedClients = new List<SupportedClient>();
                supportedClients.Add(new SupportedClient() { ClientType = (int)dvClientType.Client, ClientSidePluginNeeded = false, ClientSidePluginName = null });
                supportedClients.Add(new SupportedClient() { ClientType = (int)dvClientType.WebApp, ClientSidePluginNeeded = false, ClientSidePluginName = null });
                supportedClients.Add(new SupportedClient() { ClientType = (int)dvClientType.Windows, ClientSidePluginNeeded = false, ClientSidePluginName = null });

                return supportedClients;
            }
        }

        public bool AutoLoginSupported
        {
            get { return true; }
        }

        public bool CanChangePassword
        {
            get { return true; }
        }

        public bool ShowInLoginScreen
        { get { return true; } }

        /// <summary>
        /// Returns true whatever the client type.
        /// </summary>
        public bool ReactivationSupported(int clientType)
        {
            return true;
        }

        public TimeSpan GetSessionExpirationInterval()
        {
            // Zero, which is also the value when the setting is never assigned, means 30 days.
            // Other values count minutes: 90 gives 1 hour 30 minutes.
            if (SessionExpirationInterval == 0)
            {
                return new TimeSpan(30, 0, 0, 0);
            }
            else
            {
                return new TimeSpan(0, SessionExpirationInterval, 0);
            }
        }
        public int GetSessionDisconnectionInterval()
        {
            // Zero falls back to 20; otherwise the configured value is returned as is, and the
            // setting's prompt labels it in minutes.
            if (SessionDisconnectionInterval == 0)
            {
                return 20;
            }
            else
            {
                return SessionDisconnectionInterval;
            }
        }

        /// <summary>
        /// Because this is false, the user management members at the end throw
        /// NotSupportedException.
        /// </summary>
        public bool UserManagementSupported
        {
            get { return false; }
        }

        /// <summary>
        /// False, so the redirect and OAuth members at the end are not used and throw.
        /// </summary>
        public bool RedirectToLoginPage => false;

        /// <summary>
        /// Thrown by ChangePassword when the new password fails the strength check. Its four
        /// constructors, like those of the two classes below, follow the usual exception pattern,
        /// including the serialization one.
        /// </summary>
        public class AuthenticationModuleStandardWeakPasswordException : Exception
        {
            public AuthenticationModuleStandardWeakPasswordException()
            {
            }

            public AuthenticationModuleStandardWeakPasswordException(string message)
                : base(message)
            {
            }

            public AuthenticationModuleStandardWeakPasswordException(string message, Exception inner)
                : base(message, inner)
            {
            }

            protected AuthenticationModuleStandardWeakPasswordException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
        }
        /// <summary>
        /// Thrown when no new password is sent, when Login yields no user, when the reloaded user
        /// is missing, or when no password attribute is found.
        /// </summary>
        public class AuthenticationModuleStandardChangePasswordException : Exception
        {
            public AuthenticationModuleStandardChangePasswordException()
            {
            }

            public AuthenticationModuleStandardChangePasswordException(string message)
                : base(message)
            {
            }

            public AuthenticationModuleStandardChangePasswordException(string message, Exception inner)
                : base(message, inner)
            {
            }

            protected AuthenticationModuleStandardChangePasswordException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
        }
        /// <summary>
        /// Thrown by ChangePassword when old and new password are the same text.
        /// </summary>
        public class AuthenticationModuleStandardIdentPasswordException : Exception
        {
            public AuthenticationModuleStandardIdentPasswordException()
            {
            }

            public AuthenticationModuleStandardIdentPasswordException(string message)
                : base(message)
            {
            }

            public AuthenticationModuleStandardIdentPasswordException(string message, Exception inner)
                : base(message, inner)
            {
            }

            protected AuthenticationModuleStandardIdentPasswordException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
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
        /// Paired with InitializeOAuthLogin and equally unsupported.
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

        public bool Logout()
        {
            // Does no work here and always reports success.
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
        /// Like GetUsermanagementItem, this and GetUsermanagementPaths throw because
        /// UserManagementSupported is false.
        /// </summary>
        public List<dvUsermanagementItem> GetUsermanagementList(string path, string queryTerm, dvUsermanagementItemType itemType)
        {
            throw new NotSupportedException();
        }

        public List<dvUsermanagementItem> GetUsermanagementPaths(string path)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
