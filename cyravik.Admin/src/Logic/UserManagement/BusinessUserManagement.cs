/*
 * Keeps the admin accounts in one static list shared by every instance, loaded once from an
 * encrypted JSON file beside the executing assembly and rewritten whenever accounts or passwords
 * change. Login and password change hash the supplied password with the account's stored salt and
 * compare the result with the stored hash; a match stamps a fresh GUID on the account as its
 * session id. While no file has been read, the list stays null, NeedsInitialLogin is true, and
 * only ChangePassword with the default password can create the first account, named Administrator.
 * A session lives in each account's SessionId field, where an empty value means logged out; login,
 * refresh, logout and the timeout sweep all read or clear that field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Admin.Common;
using log4net;
using cyravik.AdminContract.Operations.UserManagement;
using UserLogin = cyravik.AdminContract.Operations.UserManagement.UserLogin;
using cyravik.Admin.Exceptions;
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Dto;
using cyravik.Admin.Events;
using ServiceStack;
using ServiceStack.Caching;
using System.IO;
using System.Reflection;
using ServiceStack.Text;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace cyravik.Admin.Logic.UserManagement
{
    internal class BusinessUserManagement
    {
        protected ILog _log = LogManager.GetLogger("cyravik.Admin");

        /// <summary>
        /// The values rise in order, so CheckStrength can cast its point count directly, and
        /// ChangePassword can reject any score of Weak or lower by comparing integers.
        /// </summary>
        public enum PasswordScore
        {
            Blank = 0,
            VeryWeak = 1,
            Weak = 2,
            Medium = 3,
            Strong = 4,
            VeryStrong = 5
        }

        /// <summary>
        /// The file is read only while the static list is null, so later instances share what the
        /// first one loaded; if no file exists yet, each new instance tries again.
        /// </summary>
        public BusinessUserManagement()
        {
            if (_users == null)
                _users = ReadUserSettings();
        }

        /// <summary>
        /// Session fields changed here stay in memory; only ChangePassword, AddUser and RemoveUser
        /// call WriteUserSettings.
        /// </summary>
        private static AdminUserList _users;
        /// <summary>
        /// Used only by ChangePassword, where it is the old password accepted before any account
        /// exists.
        /// </summary>
        private const string _defaultPassword = "cyravik";

        public List<dtoUserAccount> GetUsers()
        {
            // Returns null before the first account exists, and otherwise one DTO per stored
            // account, with IsLoggedIn derived from a non-empty SessionId.
            if (!NeedsInitialLogin && _users != null && _users.UserList != null)
            {
                List<dtoUserAccount> retList = new List<dtoUserAccount>();
                foreach (AdminUserSession session in _users.UserList)
                {
                    retList.Add(new dtoUserAccount()
                    {
                        UserName = session.UserName,
                        UserDomain = session.UserDomain,
                        IsNtlmAccount = session.IsNtlmAccount,
                        IsLoggedIn = !string.IsNullOrEmpty(session.SessionId)
                    });
                }
                return retList;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns null for an unknown name or a wrong password, and throws only on missing input
        /// or when no account list is loaded.
        /// </summary>
        internal AdminUserSession UserLogin(UserLogin request)
        {
            if (string.IsNullOrEmpty(request.UserName) || string.IsNullOrEmpty(request.UserPassword) || _users == null || _users.UserList == null)
            {
                throw new InvalidUserLoginException();
            }

            AdminUserSession session = null;
            Guid userAuthGuid = Guid.NewGuid();
            // Names are compared case-insensitively under the current culture, and the domain is
            // ignored, so only the first account with a matching name is checked.
            session = _users.UserList.FirstOrDefault(x => x.UserName.Equals(request.UserName, StringComparison.CurrentCultureIgnoreCase));
            if (session != null)
            {
                // Both hashes are Base64 strings, so plain string equality is enough here.
                string hashedPassword = GenerateHashWithSalt(request.UserPassword, session.Salt);
                if (hashedPassword == session.HashedPassword)
                {
                    // The request's spelling replaces the stored name in memory, so logging in as
                    // "administrator" changes the display casing.
                    session.UserName = request.UserName;
                    // SessionId and UserAuthId share the same new GUID string.
                    session.SessionId = userAuthGuid.ToString();
                    session.UserAuthId = userAuthGuid.ToString();
                    session.DisplayName = request.UserName;
                    session.IsAuthenticated = true;
                    session.StartedAt = DateTime.Now;
                    session.LastAccessAt = DateTime.Now;
                    return session;
                }
            }

            return null;
        }

        /// <summary>
        /// True only while the static list is null, that is, before a settings file is read or the
        /// first account is created.
        /// </summary>
        public bool NeedsInitialLogin
        {
            get
            {
                return _users == null;
            }
        }

        internal AdminUserSession ChangePassword(ChangePassword request)
        {
            if (string.IsNullOrEmpty(request.OldUserPassword) || string.IsNullOrEmpty(request.UserName))
            {
                throw new InvalidUserLoginException();
            }

            // For example, "abcdefgh" scores 1 plus 1 for length 8, which is 2 (Weak), and is
            // rejected; "abcdefgH1" reaches 4 and is accepted.
            if ((int)CheckStrength(request.NewUserPassword) <= (int)PasswordScore.Weak)
            {
                throw new WeakPasswordException();
            }

            // One GUID serves as the new salt, the session id and the auth id.
            Guid userAuthGuid = Guid.NewGuid();
            if (_users == null || _users.UserList == null)
            {
                // Before any account exists, request.UserName is ignored, and the default password
                // as the old password creates the Administrator account.
                if (request.OldUserPassword == _defaultPassword)
                {
                    _users = new AdminUserList();
                    var newUser = new AdminUserSession()
                    {
                        UserName = "Administrator",
                        UserAuthId = userAuthGuid.ToString(),
                        DisplayName = "Administrator",
                        IsNtlmAccount = false,
                        Salt = userAuthGuid.ToString(),

                        HashedPassword = GenerateHashWithSalt(request.NewUserPassword, userAuthGuid.ToString()),
                        SessionId = userAuthGuid.ToString(),
                        StartedAt = DateTime.Now,
                        LastAccessAt = DateTime.Now,
                        IsAuthenticated = true
                    };

                    _users.UserList = new List<AdminUserSession>();
                    _users.UserList.Add(newUser);
                    // The file is written at once, so the next start reads this account and
                    // NeedsInitialLogin stays false.
                    WriteUserSettings(_users);
                    return newUser;
                }
                else
                {
                    throw new InvalidUserLoginException();
                }
            }

            AdminUserSession session = _users.UserList.FirstOrDefault(adminUser => adminUser.UserName.Equals(request.UserName, StringComparison.CurrentCultureIgnoreCase));
            if (session != null)
            {
                string hashedOldPassword = GenerateHashWithSalt(request.OldUserPassword, session.Salt);
                if (hashedOldPassword == session.HashedPassword)
                {
                    // A fresh salt on each change gives a different stored hash even when the same
                    // password is set again.
                    session.Salt = userAuthGuid.ToString();
                    session.HashedPassword = GenerateHashWithSalt(request.NewUserPassword, userAuthGuid.ToString());
                    // A successful change also starts a new session under the new GUID.
                    session.SessionId = userAuthGuid.ToString();
                    session.StartedAt = DateTime.Now;
                    session.LastAccessAt = DateTime.Now;
                    WriteUserSettings(_users);
                    return session;
                }
                else
                {
                    // A separate exception from the unknown-user case, so a caller can tell a
                    // wrong old password apart.
                    throw new WrongPasswordException();
                }
            }
            else
            {
                throw new InvalidUserLoginException();
            }
        }

        /// <summary>
        /// Matches the session id exactly, case-sensitive. Updating LastAccessAt restarts the
        /// timeout that ClearInactiveUserSessions measures.
        /// </summary>
        internal AdminUserSession RefreshUserSession(string sessionId)
        {
            if (NeedsInitialLogin || _users == null || _users.UserList == null || sessionId == null || string.IsNullOrEmpty(sessionId))
            {
                throw new InvalidUserLoginException();
            }

            AdminUserSession session = _users.UserList.FirstOrDefault(x => x.SessionId != null && x.SessionId.Equals(sessionId));
            if (session != null)
            {
                session.LastAccessAt = DateTime.Now;
                session.UserAuthId = session.UserAuthId;
                session.UserName = session.UserName;
                session.SessionId = sessionId;
                return session;
            }
            else
            {
                throw new InvalidUserLoginException();
            }
        }

        /// <summary>
        /// True when any account holds a non-empty session id; any exception while reading the
        /// shared list yields false.
        /// </summary>
        internal static bool AreUserSessionsActive(int secondsAfterLastAccess)
        {
            bool anyUserIsActive = false;

            try
            {
                anyUserIsActive = _users != null && _users.UserList != null && _users.UserList.Exists(x => !string.IsNullOrEmpty(x.SessionId));
            }
            catch { }

            return anyUserIsActive;
        }

        /// <summary>
        /// Sessions whose last access plus the timeout in minutes lies in the past are ended. For
        /// example, with a timeout of 20 and a last access at 10:00, the session is cleared by the
        /// first call after 10:20.
        /// </summary>
        internal void ClearInactiveUserSessions(int sessionTimeout)
        {
            if (NeedsInitialLogin || _users == null || _users.UserList == null) return;

            int activeSessionCount = 0;

            // Without a running host no cache can be resolved, so only a warning is logged and
            // every session stays as it is.
            if (ServiceStackHost.Instance != null)
            {
                try
                {
                    using (var cache = ServiceStackHost.Instance.TryResolve<ICacheClient>())
                    {
                        foreach (AdminUserSession session in _users.UserList)
                        {
                            if (!string.IsNullOrEmpty(session.SessionId) && session.LastAccessAt.AddMinutes(sessionTimeout) < DateTime.Now)
                            {
                                // The cached ServiceStack session is removed under its session
                                // key, and the server events entry under the raw id, before the id
                                // is emptied.
                                string cacheSessionKey = SessionFeature.GetSessionKey(session.SessionId);

                                session.IsAuthenticated = false;
                                cache.Remove(cacheSessionKey);
                                ServerEventsManager.Instance.Remove(session.SessionId);
                                session.SessionId = string.Empty;
                            }
                            else if (!string.IsNullOrEmpty(session.SessionId))
                            {
                                activeSessionCount++;
                            }
                        }

                        // Runs after the loop whether or not any session expired.
                        ServerEventsManager.Instance.RemoveAll();
                    }
                }
                catch (Exception ex)
                {
                    _log.Warn("Could not clear old user sessions. Details:", ex);
                }
            }
            else
            {
                _log.Warn("Could not clear old user sessions.");
            }
        }

        /// <summary>
        /// Only empties the id in memory; returns false when no account holds that id.
        /// </summary>
        internal bool UserLogout(string sessionId)
        {
            AdminUserSession session = _users.UserList.FirstOrDefault(x => x.SessionId != null && x.SessionId.Equals(sessionId));
            if (session != null)
            {
                session.SessionId = string.Empty;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Adds a domain account flagged as NTLM, with no password or salt, and writes the file. A
        /// duplicate is an account with the same name and domain, both compared case-insensitively.
        /// </summary>
        internal bool AddUser(AddUser request)
        {
            if (string.IsNullOrEmpty(request.UserName) || string.IsNullOrEmpty(request.UserDomain))
            {
                throw new UserNotFoundException();
            }

            AdminUserSession session = _users.UserList.FirstOrDefault(x => x.UserName.Equals(request.UserName, StringComparison.CurrentCultureIgnoreCase) && x.UserDomain.Equals(request.UserDomain, StringComparison.CurrentCultureIgnoreCase));
            if (session != null)
            {
                throw new UserAlreadyExistsException();
            }
            else
            {
                session = new AdminUserSession()
                {
                    UserName = request.UserName,
                    UserDomain = request.UserDomain,
                    IsNtlmAccount = true
                };

                _users.UserList.Add(session);
                WriteUserSettings(_users);
                return true;
            }
        }

        internal bool RemoveUser(RemoveUser request)
        {
            if (string.IsNullOrEmpty(request.UserName))
            {
                throw new UserNotFoundException();
            }

            // The Administrator account has no domain, so this name with an empty domain is
            // refused, while Administrator with a domain refers to a separate domain account.
            if (request.UserName.Equals("Administrator", StringComparison.CurrentCultureIgnoreCase) && string.IsNullOrEmpty(request.UserDomain))
            {
                throw new CannotRemoveGlobalAdministratorException();
            }

            AdminUserSession session = _users.UserList.FirstOrDefault(x => x.UserName.Equals(request.UserName, StringComparison.CurrentCultureIgnoreCase) && x.UserDomain.Equals(request.UserDomain, StringComparison.CurrentCultureIgnoreCase));
            if (session != null)
            {
                _users.UserList.Remove(session);
                WriteUserSettings(_users);
                return true;
            }
            else
            {
                throw new UserNotFoundException();
            }
        }

        /// <summary>
        /// The password and salt are joined, encoded as UTF-8 and hashed with SHA-256; the 32-byte
        /// result becomes a 44-character Base64 string.
        /// </summary>
        internal string GenerateHashWithSalt(string password, string salt)
        {
            string combinedPwAndSalt = password + salt;
            byte[] bytesToBeHashed = Encoding.UTF8.GetBytes(combinedPwAndSalt);

            HashAlgorithm algorithm = new SHA256Managed();
            byte[] bytesHashed = algorithm.ComputeHash(bytesToBeHashed);

            return Convert.ToBase64String(bytesHashed);
        }

        /// <summary>
        /// Starts at 1 and adds one point for each rule that passes. For example, "Passw0rd!" gains
        /// points for length 8, a digit, mixed case and a symbol, and scores 5.
        /// </summary>
        public static PasswordScore CheckStrength(string password)
        {
            int score = 1;

            if (password.Length < 1)
                return PasswordScore.Blank;
            if (password.Length < 4)
                return PasswordScore.VeryWeak;

            if (password.Length >= 8)
                score++;
            if (password.Length >= 12)
                score++;
            if (Regex.Match(password, @"\d+", RegexOptions.ECMAScript).Success)
                score++;
            if (Regex.Match(password, @"[a-z]", RegexOptions.ECMAScript).Success &&
              Regex.Match(password, @"[A-Z]", RegexOptions.ECMAScript).Success)
                score++;
            // The pattern needs a character before the symbol, and its class also contains the
            // comma, so "!abc" gets no point while "a,b" does.
            if (Regex.Match(password, @".[!,@,#,$,%,^,&,*,?,_,~,-,£,(,)]", RegexOptions.ECMAScript).Success)
                score++;

            return (PasswordScore)score;
        }

        /// <summary>
        /// The file name is fixed, and the file sits in the directory of the executing assembly.
        /// </summary>
        private FileInfo GetUserSettingsFilePath()
        {
            var currentAppPath = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string fileName = "cyravik.Admin.exe.users";
            string targetFilePath = Path.Combine(currentAppPath.DirectoryName, fileName);
            return new FileInfo(targetFilePath);
        }

        /// <summary>
        /// Decrypts with AES using the password and salt from app settings, so writing and reading
        /// need the same two settings; a missing file returns null and leaves NeedsInitialLogin
        /// true.
        /// </summary>
        public AdminUserList ReadUserSettings()
        {
            var settingsFilePath = GetUserSettingsFilePath();
            if (settingsFilePath.Exists)
            {
                string encryptedServiceContent = File.ReadAllText(settingsFilePath.FullName, Encoding.UTF8);
                string plainServiceContent = SymmetricCryptoHelper.Decrypt(encryptedServiceContent, System.Configuration.ConfigurationManager.AppSettings["EncryptionPassword"], System.Configuration.ConfigurationManager.AppSettings["EncryptionSalt"], SymmetricCryptoProvider.SymCryptoService.AES);
                return JsonSerializer.DeserializeFromString<AdminUserList>(plainServiceContent);
            }
            else
                return null;
        }

        /// <summary>
        /// Serializes the whole list to JSON, encrypts it with the same AES settings as
        /// ReadUserSettings and overwrites the file.
        /// </summary>
        public void WriteUserSettings(AdminUserList settings)
        {
            var settingsFilePath = GetUserSettingsFilePath();
            string plainService = JsonSerializer.SerializeToString(settings);
            string encryptedService = SymmetricCryptoHelper.Encrypt(plainService, System.Configuration.ConfigurationManager.AppSettings["EncryptionPassword"], System.Configuration.ConfigurationManager.AppSettings["EncryptionSalt"], SymmetricCryptoProvider.SymCryptoService.AES);
            File.WriteAllText(settingsFilePath.FullName, encryptedService, Encoding.UTF8);
        }
    }
}
