/*
 * Authenticates users for a plugin host, either by binding to Active Directory with the supplied
 * credentials or by comparing a client-supplied daily hash built from values in an XML settings
 * file, and it also browses the directory for user management. Init finds the settings file
 * relative to the assembly, loads it into _settings and reloads it on each ConfigurationChanged
 * event; the hash check and the login form builder both read those settings. The three
 * user-management methods build an LDAP path from ADServer and either ADDefaultPath or an object
 * GUID, bind with the configured account or the process identity, and map search results to
 * dvUsermanagementItem objects. GetUsermanagementPaths returns GUID ids that can be passed back to
 * itself or to GetUsermanagementList to walk the directory tree level by level.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using dratelor.zenralia.Common.Helper;
using dratelor.zenralia.Common.Settings;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace dratelor.zenralia.AuthenticationModule
{
    /// <summary>
    /// The host reads this attribute to register the module. The attributed public properties below
    /// are the module's configurable values, where FieldType "N" is numeric and "S" is a string.
    /// </summary>
    [AuthenticationModuleInfo(AuthenticationModuleClass = "dratelor.zenralia.AuthenticationModule", AuthenticationModuleName = "zenralia", AuthenticationModuleDescription = "Provides standard logon functionality for windows including single sign on")]
    public class DrateLorZenraliaAuthenticationModule : IAuthenticationModule
    {
        private SettingsHelper _settingsHelper = null;
        /// <summary>
        /// Stays null until a settings file has been read. The hash login reads the institution
        /// password from it, and GetAuthenticationInformation reads the system mapping from it, so
        /// both depend on Init having found the file.
        /// </summary>
        private CKSettings _settings = null;

        /// <summary>
        /// Kept from Init so that the settings reload and GetAuthenticationInformation can use its
        /// SystemReferenceId.
        /// </summary>
        private AuthenticationModuleConfig _config;

        /// <summary>
        /// Given in minutes. A value of zero or less makes GetSessionExpirationInterval fall back
        /// to 30 days.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 1, FieldName = "SessionExpirationInterval",
            FieldDescription = "After this timespan passed by the session will be deleted", FieldPrompt = "Session expires(minutes)", FieldType = "N",
            Position = 0, Required = false, Visible = true)]
        public int SessionExpirationInterval { get; set; }

        /// <summary>
        /// Given in minutes. A value of zero or less makes GetSessionDisconnectionInterval fall
        /// back to 20 minutes.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 2, FieldName = "SessionDisconnectionInterval",
            FieldDescription = "After this timespan passed by the session will be disconnected", FieldPrompt = "Session disconnects(minutes)", FieldType = "N",
            Position = 1, Required = false, Visible = true)]
        public int SessionDisconnectionInterval { get; set; }

        [AuthenticationModuleConfigurationValue(FieldId = 7, FieldName = "UserGroupId",
            FieldDescription = "Position for new created user groups", FieldPrompt = "Benutzer-Gruppen-ID", FieldType = "N",
            Position = 2, Required = false, Visible = false)]
        public int UserGroupId { get; set; }

        /// <summary>
        /// When blank, the directory browsing methods bind with the current process identity
        /// instead of this account and ADPassword. Login always binds with the user's own
        /// credentials.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 3, FieldName = "ADUserlogin",
            FieldDescription = "Useraccount which will be used to connect to AD", FieldPrompt = "AD-Userlogin", FieldType = "S",
            Position = 3, Required = false, Visible = true)]
        public string ADUserlogin { get; set; }

        [AuthenticationModuleConfigurationValue(FieldId = 4, FieldName = "ADPassword",
            FieldDescription = "Password which will be used to connect to AD", FieldPrompt = "AD-Password", FieldType = "S",
            Position = 4, Required = false, Visible = true, Masked = true)]
        public string ADPassword { get; set; }

        [AuthenticationModuleConfigurationValue(FieldId = 5, FieldName = "ADDefaultPath",
            FieldDescription = "Default path in AD which will be selected", FieldPrompt = "AD-Path", FieldType = "S",
            Position = 5, Required = false, Visible = true)]
        public string ADDefaultPath { get; set; }

        [AuthenticationModuleConfigurationValue(FieldId = 6, FieldName = "ADServer",
            FieldDescription = "AD-Server which will be queried", FieldPrompt = "AD-Server", FieldType = "S",
            Position = 6, Required = false, Visible = true)]
        public string ADServer { get; set; }

        /// <summary>
        /// The settings file is looked up two levels above the assembly's folder. For an assembly
        /// in X\A\B, the path is
        /// X\dratelor.AutoProfiler\Dispatchers\dratelor.zenralia.settings.xml.
        /// </summary>
        public void Init(AuthenticationModuleConfig config)
        {
            _config = config;
            FileInfo systemroot = new FileInfo(Assembly.GetExecutingAssembly().Location);
            //Add the autoprofiler path
            DirectoryInfo parentPath = systemroot.Directory.Parent;
            DirectoryInfo sysroot = parentPath.Parent;
            DirectoryInfo path = new DirectoryInfo(Path.Combine(sysroot.FullName, @"dratelor.AutoProfiler"));
            DirectoryInfo dispatcherpath = new DirectoryInfo(Path.Combine(path.FullName, "Dispatchers"));
            string filePath = Path.Combine(dispatcherpath.FullName, "dratelor.zenralia.settings.xml");
            if (File.Exists(filePath))
            {
                // The helper is assigned before the handler is called because the handler does
                // nothing while _settingsHelper is null.
                _settingsHelper = new SettingsHelper(filePath);
                _settingsHelper.ConfigurationChanged += _settingsHelper_ConfigurationChanged;
                // Calling the handler directly loads the settings now, rather than waiting for the
                // first change event.
                _settingsHelper_ConfigurationChanged(this, new EventArgs());
                AuthenticationModuleHost.Log.Info("Sucessfully loaded zenralia authentication plugin.");
            }
            else
            {
                // Without the file, _settings stays null, so a later hash login or
                // GetAuthenticationInformation call fails on that null.
                CheckForPluginConfiguration(_config.SystemReferenceId);
                AuthenticationModuleHost.Log.Warn("Could not load zenralia authentication plugin. No settings file found.");
            }
        }

        public void UnInit()
        {
        }

        /// <summary>
        /// Set by the host. It must be assigned before Init and before any method that logs,
        /// because every log call goes through it.
        /// </summary>
        public IAuthenticationModuleHost AuthenticationModuleHost { get; set; }

        /// <summary>
        /// Forwards to the two-parameter overload with isChangePasswordPurpose set to false.
        /// </summary>
        public AuthenticationUserLogin Login(AuthenticationInformation loginInformation)
        {
            return Login(loginInformation, false);
        }

        /// <summary>
        /// The request values are matched by FieldName, which is the same set of names that
        /// GetAuthenticationInformation hands out. A missing value becomes null rather than causing
        /// an error.
        /// </summary>
        public AuthenticationUserLogin Login(AuthenticationInformation loginInformation, bool isChangePasswordPurpose = false)
        {
            AuthenticationInformationValue userTag = loginInformation.Values.FirstOrDefault(x => x.FieldName == "Username");
            AuthenticationInformationValue passwordTag = loginInformation.Values.FirstOrDefault(x => x.FieldName == "Password");
            AuthenticationInformationValue institutionNumberTag = loginInformation.Values.FirstOrDefault(x => x.FieldName == "ZenraliaMandant");
            AuthenticationInformationValue cachedHashTag = loginInformation.Values.FirstOrDefault(x => x.FieldName == "Hash");

            AuthenticationUserLogin loginResult = null;

            // A non-empty Hash value selects the shared-hash path and skips the directory check
            // entirely. userTag and institutionNumberTag are dereferenced without a null check
            // here, so a request carrying a Hash must also carry Username and ZenraliaMandant, or
            // a NullReferenceException escapes instead of the module's own exception.
            if (cachedHashTag != null && !string.IsNullOrEmpty(cachedHashTag.FieldValueString))
            {
                // The seed is the upper-cased user name, then the mandant number, then the
                // institution password from the settings, then today's local date as eight digits
                // in yyyyMMdd form. For example, user "abc" with mandant 5 gives "ABC5", followed
                // by the password and the date digits.
                string hashSeed = userTag.FieldValueString.ToUpper();
                hashSeed += institutionNumberTag.FieldValueNumeric.ToString();
                hashSeed += _settings.CKDbInstitutionPassword;
                // Because the date is part of the seed, a hash matches only on the same local
                // calendar day on this server. A hash built just before midnight fails just after
                // it.
                hashSeed += DateTime.Now.ToString("yyyyMMdd");

                SHA384Managed sha = new SHA384Managed();
                // SHA-384 yields 48 bytes, which Base64 turns into a 64-character string. This
                // must be built the same way as the client's value to match.
                string hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(hashSeed)));

                // The comparison is ordinal and case-sensitive, so the Base64 text must match
                // exactly.
                if (cachedHashTag.FieldValueString.Equals(hash))
                {
                    AuthenticationModuleHost.Log.InfoFormat("Authentication for user {0} successful.", userTag.FieldValueString);                    
                }
                else
                {
                    AuthenticationModuleHost.Log.ErrorFormat("Wrong authentication.");
                    throw new DrateLorZenraliaAuthenticationModuleException("Wrong authentication.");
                }
            }
            else
            {
                // Only the directory path tolerates missing Username or Password values, which it
                // turns into the empty-argument exceptions below.
                string username = userTag == null ? null : userTag.FieldValueString;
                string password = passwordTag == null ? null : passwordTag.FieldValueString;

                string ad_path = @"LDAP://";
                if (!string.IsNullOrWhiteSpace(ADServer))
                {
                    ad_path += ADServer + "/";
                }
                ad_path += ADDefaultPath;

                if (string.IsNullOrEmpty(username))
                {
                    throw new DrateLorZenraliaAuthenticationModuleException();
                }

                if (string.IsNullOrEmpty(password))
                {
                    throw new DrateLorZenraliaAuthenticationModuleException();
                }

                if (string.IsNullOrEmpty(ad_path))
                {
                    throw new DrateLorZenraliaAuthenticationModuleException();
                }

                // Binds as the user, so the user's own password is what the directory checks.
                DirectoryEntry directory = new DirectoryEntry(ad_path, username, password);

                try
                {
                    //throws access denied if the password is wrong
                    object nativeObject = directory.NativeObject;

                    //check if the user exists, we want sAMAcountName so it needs to get *exactly* and not fishy
                    DirectorySearcher search = new DirectorySearcher(directory) { Filter = "(sAMAccountName=" + EscapeLdapFilterValue(username) + ")" };
                    search.PropertiesToLoad.Add("cn");
                    // FindOne returns null when no account has that exact sAMAccountName, for
                    // example when the bind succeeded with a different name form.
                    SearchResult SearchResult = search.FindOne();

                    if (SearchResult == null)
                    {
                        throw new DrateLorZenraliaAuthenticationModuleException();
                    }
                }
                catch (Exception)
                {
                    // Every failure here, including the not-found exception thrown just above,
                    // leaves the method as the same module exception with no message and no inner
                    // exception.
                    throw new DrateLorZenraliaAuthenticationModuleException();
                }
                finally
                {
                    // Runs whether the bind succeeds or fails.
                    directory.Dispose();
                }
            }

            //we have a valid password, give me a nice AuthenticationUserLogin object
            loginResult = new AuthenticationUserLogin
            {
                Username = userTag.FieldValueString,
                UserProperties = new List<dvObjectProperty>()
            };

            // Both paths reach this point only on success. UserProperties is always empty, and
            // Username keeps the case the caller sent.
            return loginResult;
        }

        /// <summary>
        /// Returns the input unchanged.
        /// </summary>
        public AuthenticationUserLogin Reactivate(AuthenticationUserLogin reactivationInformation)
        {
            return reactivationInformation;
        }

        public AuthenticationUserLogin ChangePassword(AuthenticationInformation changePasswordInformation)
        {
            throw new NotSupportedException();
        }

        public AuthenticationUserLogin Refresh()
        {
            throw new NotSupportedException();
        }

        public bool Logout()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The clientType and culture arguments do not change the fields that are returned.
        /// </summary>
        public AuthenticationInformation GetAuthenticationInformation(int clientType, string culture)
        {
            AuthenticationInformation info = new AuthenticationInformation();
            info.Values = new List<AuthenticationInformationValue>()
            {
                new AuthenticationInformationValue() { FieldId = 1, FieldName = "Username", FieldDescription="Benutzername Beschreibung", FieldPrompt="Benutzername", FieldType="S", Position=0, Required=true, Visible=true},
                new AuthenticationInformationValue() { FieldId = 2, FieldName = "Password", FieldDescription="Passwort Beschreibung", FieldPrompt="Passwort", FieldType="S", Position=1, Required=true, Masked=true, Visible=true },
                new AuthenticationInformationValue() { FieldId = 3, FieldName = "Hash", FieldDescription="Hashwert", FieldPrompt="Hashwert", FieldType="S", Position=0, Required=true, Visible=false }
            };

            // _settings must already be loaded. Without the settings file this throws before any
            // login form is returned. The mandant field is added only when a settings entry
            // matches this SOLRIFEN system id.
            CKSystemSettings iviorisSystem = _settings.SystemSettings.FirstOrDefault(s => s.DratelorSystemId == _config.SystemReferenceId);
            // ZenraliaSystemId is sent as a hidden numeric value. The hash login reads it back
            // under the name ZenraliaMandant.
            if (iviorisSystem != null)
                info.Values.Add(new AuthenticationInformationValue() { FieldId = 3, FieldName = "ZenraliaMandant", FieldType = "N", Position = 3, Visible = false, FieldValueNumeric = iviorisSystem.ZenraliaSystemId });

            // Username and Hash both have Position 0, so sorting puts Password and then
            // ZenraliaMandant after them. OrderBy is stable, which keeps Username ahead of Hash.
            info.Values = info.Values.OrderBy(x => x.Position).ToList();

            return info;
        }

        public List<SupportedClient> SupportedClients
        {
            get
            {
                // A new list is built on each read, with one entry for client type 0 and no
                // client-side plugin.
                List<SupportedClient> clients = new List<SupportedClient>();
                clients.Add(new SupportedClient { ClientType = 0, ClientSidePluginNeeded = false, ClientSidePluginName = null });
                return clients;
            }
        }

        public bool UserManagementSupported
        {
            get { return true; }
        }

        public bool ShowInLoginScreen
        {
            get { return true; }
        }

        public bool AutoLoginSupported
        {
            get { return false; }
        }

        public bool CanChangePassword
        {
            get { return false; }
        }

        public bool RedirectToLoginPage
        {
            get { return false; }
        }

        public bool ReactivationSupported(int clientType)
        {
            return false;
        }

        public Guid InitializeOAuthLogin(int clientType, string culture)
        {
            throw new NotSupportedException();
        }

        public string GetRedirectToLoginPageUri(Guid contextGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For a positive value the setting is read as minutes. For example, 90 gives a span of 1
        /// hour 30 minutes.
        /// </summary>
        public TimeSpan GetSessionExpirationInterval()
        {
            //30 days
            if (SessionExpirationInterval <= 0)
                return new TimeSpan(30, 0, 0, 0);
            else
                return new TimeSpan(0, SessionExpirationInterval, 0);
        }

        /// <summary>
        /// Unlike the expiration interval, this returns a plain count of minutes rather than a
        /// TimeSpan.
        /// </summary>
        public int GetSessionDisconnectionInterval()
        {
            //20 minutes in minutes
            if (SessionDisconnectionInterval <= 0)
                return 20;
            else
                return SessionDisconnectionInterval;
        }

        /// <summary>
        /// Each failure is logged rather than thrown. The caller gets whatever items were collected
        /// before the error, which may be an empty list.
        /// </summary>
        public List<dvUsermanagementItem> GetUsermanagementList(string path, string queryTerm, dvUsermanagementItemType itemType)
        {
            List<dvUsermanagementItem> users = new List<dvUsermanagementItem>();
            string ad_path = @"LDAP://";
            string queryTermFilter = "";

            if (!string.IsNullOrWhiteSpace(ADServer))
            {
                ad_path += ADServer + "/";
            }


            string searchPath = ad_path;

            if (string.IsNullOrWhiteSpace(path))
            {
                searchPath += ADDefaultPath;
            }
            else
            {
                // A non-blank path is read as an object GUID and bound with the <GUID=...> syntax.
                // This is the Id form that GetUsermanagementPaths returns.
                searchPath += @"<GUID=" + path + ">";
            }

            DirectoryEntry directory = null;
            if (string.IsNullOrWhiteSpace(ADUserlogin))
            {
                // Without a configured account, the entry binds with the security context of the
                // running process.
                directory = new DirectoryEntry(searchPath);
            }
            else
            {
                directory = new DirectoryEntry(searchPath, ADUserlogin, ADPassword);
            }


            try
            {
                DirectorySearcher search = new DirectorySearcher(directory);
                if (!string.IsNullOrWhiteSpace(queryTerm))
                {
                    // The escaped term is wrapped in wildcards, so it matches anywhere in
                    // sAMAccountName. For example, "ann" matches "joanna".
                    queryTermFilter = string.Format("(sAMAccountName=*{0}*)", EscapeLdapFilterValue(queryTerm));
                }

                if(itemType == dvUsermanagementItemType.User)
                {
                    search.Filter = string.Format("(&(objectClass=user)(objectCategory=person){0})", queryTermFilter);
                }
                else if(itemType == dvUsermanagementItemType.User)
                {
                    search.Filter = string.Format("(&(objectClass=user)(objectCategory=person){0})", queryTermFilter);
                }
                else if (itemType == dvUsermanagementItemType.Group)
                {
                    // The group filter and the combined filter do not use queryTerm, so a search
                    // term narrows only user searches.
                    search.Filter = "(objectClass=group)";
                }
                else if (itemType == (dvUsermanagementItemType.Group | dvUsermanagementItemType.User))
                {
                    search.Filter = "(|(&(objectClass=user)(objectCategory=person))(objectClass=group))";
                }
                else
                {
                    search.Filter = string.Format("(&(objectClass=user)(objectCategory=person){0})", queryTermFilter);
                }

                search.SearchScope = SearchScope.Subtree;
                search.PropertiesToLoad.Add("objectGUID");
                search.PropertiesToLoad.Add("displayname");
                search.PropertiesToLoad.Add("samaccountname");
                search.PropertiesToLoad.Add("mail");
                search.PropertiesToLoad.Add("objectClass");

                // FindAll can throw here, for example on a bad bind. In that case the outer catch
                // logs the error and the empty list is returned.
                SearchResultCollection results = search.FindAll();

                string guid = null;
                dvUsermanagementItem result = null;

                // The searcher and the result collection are disposed once the loop ends, even if
                // the loop exits early.
                using (search)
                using (results)
                foreach (SearchResult sr in results)
                {
                    try
                    {
                        result = new dvUsermanagementItem();
                        result.Path = sr.Path;

                        // The kind of entry is decided by the second objectClass value alone. An
                        // entry that matches neither branch is still added, with only Path set.
                        if (sr.Properties["objectclass"][1].ToString().Equals("person"))
                        {
                            result.Id = sr.Properties["samaccountname"][0].ToString();
                            result.Name = sr.Properties["samaccountname"][0].ToString();
                            result.Description = sr.Properties["displayname"][0].ToString();
                            result.Properties = new List<dvObjectProperty>();
                            try
                            {
                                // A missing mail attribute makes the index throw. The catch below
                                // keeps the item and leaves out only the mail property, which is
                                // stored under FieldId -231.
                                result.Properties.Add(new dvObjectProperty { FieldId = -231, FieldValueString = sr.Properties["mail"][0].ToString() });
                            }
                            catch (Exception)
                            {
                                AuthenticationModuleHost.Log.DebugFormat("Could not determine mail address of user {0}", sr.Properties["samaccountname"][0].ToString());
                            }
                            result.IsLeaf = true;
                            result.Type = dvUsermanagementItemType.User;
                        }
                        else if (sr.Properties["objectclass"][1].ToString().Equals("group"))
                        {
                            // The GUID bytes are written as lowercase hex in their stored order,
                            // two digits per byte. For example, 0x0a then 0xff gives "0aff", and
                            // 16 bytes give 32 characters.
                            byte[] byteguid = (byte[])sr.Properties["objectGUID"][0];
                            guid = string.Empty;
                            foreach (byte guidByte in byteguid)
                            {
                                guid += guidByte.ToString("x2");
                            }

                            result.Id = guid;
                            result.Name = sr.Properties["samaccountname"][0].ToString();
                            result.Description = sr.Properties["displayname"][0].ToString();
                            result.IsLeaf = true;
                            // Groups are reported with the User type and as leaves, the same
                            // as users.
                            result.Type = dvUsermanagementItemType.User;
                        }
                        // If any required attribute such as displayname is missing, an exception
                        // skips this line, so that entry is dropped and the loop continues.
                        users.Add(result);
                    }
                    catch (Exception)
                    {
                        // If samaccountname itself is missing, this logging line throws too. That
                        // exception is caught by the outer handler, which ends the whole loop.
                        AuthenticationModuleHost.Log.DebugFormat("Could not gather information for user {0}", sr.Properties["samaccountname"][0].ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                AuthenticationModuleHost.Log.ErrorFormat("Error while querying {0} Details:{1}", path, ex.Message);
            }
            finally
            {
                directory.Dispose();
            }

            return users;
        }

        /// <summary>
        /// A blank guid lists the containers directly under ADDefaultPath. Any other value lists
        /// the children of the object with that GUID.
        /// </summary>
        public List<dvUsermanagementItem> GetUsermanagementPaths(string guid)
        {
            List<dvUsermanagementItem> users = new List<dvUsermanagementItem>();

            string ad_path = @"LDAP://";

            if (!string.IsNullOrWhiteSpace(ADServer))
            {
                ad_path += ADServer + "/";
            }

            string searchPath = ad_path;

            if (string.IsNullOrWhiteSpace(guid))
            {
                searchPath += ADDefaultPath;
            }
            else
            {
                searchPath += @"<GUID=" + guid + ">";
            }

            DirectoryEntry directory = null;
            if (string.IsNullOrWhiteSpace(ADUserlogin))
            {
                directory = new DirectoryEntry(searchPath);
            }
            else
            {
                directory = new DirectoryEntry(searchPath, ADUserlogin, ADPassword);
            }


            try
            {
                DirectorySearcher search = new DirectorySearcher(directory);
                // A one-level scope returns only direct children, so each call walks the tree by a
                // single level.
                search.Filter = "(|(objectClass=organizationalUnit)(objectClass=container))";
                search.SearchScope = SearchScope.OneLevel;
                search.PropertiesToLoad.Add("objectGUID");
                search.PropertiesToLoad.Add("name");

                SearchResultCollection results = search.FindAll();

                string strguid = null;

                using (search)
                using (results)
                foreach (SearchResult sr in results)
                {
                    try
                    {
                        // This uses the same hex encoding in stored byte order as the group ids in
                        // GetUsermanagementList, so the result can be passed back as a path or
                        // guid.
                        byte[] byteguid = (byte[])sr.Properties["objectGUID"][0];
                        strguid = string.Empty;
                        foreach (byte guidByte in byteguid)
                        {
                            strguid += guidByte.ToString("x2");
                        }

                        // IsLeaf is false and Type is Path, so callers can expand these entries
                        // further.
                        users.Add(new dvUsermanagementItem()
                        {
                            Id = strguid,
                            Path = sr.Path,
                            Name = sr.Properties["name"][0].ToString(),
                            Type = dvUsermanagementItemType.Path,
                            IsLeaf = false
                        });
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            catch (Exception ex)
            {
                // The logged value is the guid argument, not the full LDAP path that was built
                // from it.
                AuthenticationModuleHost.Log.ErrorFormat("Error while querying {0} Details:{1}", guid, ex.Message);
            }
            finally
            {
                directory.Dispose();
            }

            return users;
        }

        /// <summary>
        /// Looks up a user by exact sAMAccountName. It returns null when nothing is found or when
        /// the search itself fails.
        /// </summary>
        public dvUsermanagementItem GetUsermanagementItem(string id)
        {
            dvUsermanagementItem result = null;
            string ad_path = @"LDAP://";

            if (!string.IsNullOrWhiteSpace(ADServer))
            {
                ad_path += ADServer + "/";
            }

            string searchPath = ad_path;

            if (!string.IsNullOrWhiteSpace(ADDefaultPath))
            {
                searchPath += ADDefaultPath;
            }

            DirectoryEntry directory = null;
            if (string.IsNullOrWhiteSpace(ADUserlogin))
            {
                directory = new DirectoryEntry(searchPath);
            }
            else
            {
                directory = new DirectoryEntry(searchPath, ADUserlogin, ADPassword);
            }


            try
            {
                DirectorySearcher search = new DirectorySearcher(directory);

                // Unlike the list search, no wildcards are added, so only an exact account name
                // matches.
                search.Filter = string.Format("(&(objectClass=user)(objectCategory=person)(sAMAccountName={0}))", EscapeLdapFilterValue(id));

                search.SearchScope = SearchScope.Subtree;
                search.PropertiesToLoad.Add("objectGUID");
                search.PropertiesToLoad.Add("displayname");
                search.PropertiesToLoad.Add("samaccountname");
                search.PropertiesToLoad.Add("mail");
                search.PropertiesToLoad.Add("objectClass");

                SearchResult sr = search.FindOne();

                if (sr != null)
                {
                    try
                    {
                        // result is assigned before the attributes are read. If displayname is
                        // missing, the catch below leaves a partly filled item that is still
                        // returned.
                        result = new dvUsermanagementItem();
                        result.Path = sr.Path;
                        result.Id = sr.Properties["samaccountname"][0].ToString();
                        result.Name = sr.Properties["samaccountname"][0].ToString();
                        result.Description = sr.Properties["displayname"][0].ToString();
                        result.Properties = new List<dvObjectProperty>();
                        try
                        {
                            // This uses the same FieldId -231 mail property as
                            // GetUsermanagementList. When mail is missing, the property is left
                            // out.
                            result.Properties.Add(new dvObjectProperty { FieldId = -231, FieldValueString = sr.Properties["mail"][0].ToString() });
                        }
                        catch (Exception)
                        {
                            AuthenticationModuleHost.Log.DebugFormat("Could not determine mail address of user {0}", sr.Properties["samaccountname"][0].ToString());
                        }
                        result.IsLeaf = true;
                        result.Type = dvUsermanagementItemType.User;
                    }
                    catch (Exception ex)
                    {
                        AuthenticationModuleHost.Log.ErrorFormat("Error while extracting user data {0} Details:{1}", id, ex.Message);
                    }
                }

            }
            catch (Exception ex)
            {
                AuthenticationModuleHost.Log.ErrorFormat("Error while querying {0} Details:{1}", id, ex.Message);
            }
            finally
            {
                directory.Dispose();
            }

            return result;
        }

        #region private methods
        /// <summary>
        /// Runs once from Init and again on each settings change. If reading fails, the error is
        /// logged and _settings keeps its previous value, or stays null on the first load.
        /// </summary>
        void _settingsHelper_ConfigurationChanged(object sender, EventArgs e)
        {
            if (_settingsHelper != null)
            {
                try
                {
                    _settings = _settingsHelper.ReadSettings();
                    CheckForPluginConfiguration(_config.SystemReferenceId);
                }
                catch (Exception ex)
                {
                    AuthenticationModuleHost.Log.ErrorFormat("Error reading dratelor.zenralia.settings.xml Details:{0}", ex.Message);
                }
            }
        }

        private void CheckForPluginConfiguration(int registeredSystem)
        {
            if (registeredSystem > 0)
            {
            }
        }

        /// <summary>
        /// Replaces backslash, asterisk, both parentheses and NUL with a backslash and their
        /// two-digit hex code, so user input is matched literally inside a filter. For example,
        /// "jo(hn)*" becomes "jo\28hn\29\2a". Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': escaped.Append(@"\5c"); break;
                    case '*': escaped.Append(@"\2a"); break;
                    case '(': escaped.Append(@"\28"); break;
                    case ')': escaped.Append(@"\29"); break;
                    case '\0': escaped.Append(@"\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }
        #endregion private methods


        /// <summary>
        /// Thrown for every failed login. The message-less constructor is used for the directory
        /// path, and the message constructor for a hash mismatch.
        /// </summary>
        public class DrateLorZenraliaAuthenticationModuleException : Exception
        {
            public DrateLorZenraliaAuthenticationModuleException()
            {
            }

            public DrateLorZenraliaAuthenticationModuleException(string message)
                : base(message)
            {
            }

            public DrateLorZenraliaAuthenticationModuleException(string message, Exception inner)
                : base(message, inner)
            {
            }

            /// <summary>
            /// This is the standard serialization constructor, which lets the exception be rebuilt
            /// from serialized data.
            /// </summary>
            protected DrateLorZenraliaAuthenticationModuleException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
        }
    }
}
