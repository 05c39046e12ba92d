/*
 * Changes Windows file and directory access rules and turns account names into security
 * identifiers (SIDs). Every method that changes access rules does nothing when
 * PlatformHelper.IsLinux is true; CheckRights has no such check. Name lookup goes through
 * GetDomainOrLocalUser, which asks both GetLocalUserSid (WinNT provider on this machine) and
 * GetDomainUserSid (LDAP search by SAMAccountName). A NullSid value means "not found", and
 * GetSIDFromName and GetNTAccountStringFromName turn it into null. ValidateCredentials tries the
 * domain context, then the machine context, then retries once with the name resolved through
 * GetNTAccountStringFromName.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Principal;

namespace cyravik.Admin.Helpers
{
    public static class SecurityHelper
    {
        #region Private Fiels
        /// <summary>
        /// The only shared state. Name-lookup methods write their failures here instead of
        /// throwing.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Admin");
        #endregion

        #region Normal Functions
        /// <summary>
        /// Turns inheritance back on, then removes every explicit rule, so only inherited rules
        /// stay on the file. The path must name an existing file.
        /// </summary>
        internal static void RemoveAnyExplicitAccessRules(string destination)
        {
            if (!PlatformHelper.IsLinux)
            {
                FileInfo fileInfo = new FileInfo(destination);
                FileSecurity fileSecurity = fileInfo.GetAccessControl();
                // With isProtected false, the second argument has no effect.
                fileSecurity.SetAccessRuleProtection(false, false);

                // Gets explicit rules only (inherited excluded), with identities as NTAccount.
                var rules = fileSecurity.GetAccessRules(true, false, typeof(NTAccount));

                foreach (FileSystemAccessRule rule in rules)
                {
                    fileSecurity.RemoveAccessRule(rule);
                }

                // Nothing changes on disk until the edited descriptor is written back here.
                fileInfo.SetAccessControl(fileSecurity);
            }
        }

        /// <summary>
        /// An unknown name makes GetSIDFromName return null, and that null reaches the
        /// FileSystemAccessRule constructor.
        /// </summary>
        internal static void SetDirectoryRights(string directory, string username)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            SetDirectoryRights(dirInfo, GetSIDFromName(username), false);
        }

        internal static void SetDirectoryRights(string directory, SecurityIdentifier account)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            SetDirectoryRights(dirInfo, account, false);
        }

        /// <summary>
        /// Adds a FullControl allow rule for the account, with ObjectInherit|ContainerInherit so
        /// files and folders below inherit it, then recurses depth-first into every subdirectory.
        /// isSubFolder true skips the rule only for this directory, because children are always
        /// called with false.
        /// </summary>
        internal static void SetDirectoryRights(DirectoryInfo directory, SecurityIdentifier account, bool isSubFolder)
        {
            if (!PlatformHelper.IsLinux)
            {
                if (!isSubFolder)
                {
                    // Get a DirectorySecurity object that represents the 
                    // current security settings.
                    DirectorySecurity dSecurity = directory.GetAccessControl();

                    // Add the FileSystemAccessRule to the security settings. 
                    dSecurity.AddAccessRule(new FileSystemAccessRule(

                       account,

                       FileSystemRights.FullControl,
                       InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                       PropagationFlags.None,
                       AccessControlType.Allow));


                    // Set the new access settings.
                    directory.SetAccessControl(dSecurity);
                }
                // Returns immediate children only; deeper levels are reached through the
                // recursion.
                DirectoryInfo[] subDirectories = directory.GetDirectories();

                foreach (var dir in subDirectories)
                {
                    SetDirectoryRights(dir, account, false);
                }
            }
        }

        /// <summary>
        /// Strips rules from the directory, then from each file directly in it, then recurses into
        /// subdirectories. breakInheritance applies only to the top directory; children are called
        /// with false, so they keep inheritance from their parent.
        /// </summary>
        internal static void RemoveAllFSORights(DirectoryInfo directory, bool breakInheritance)
        {
            if (!PlatformHelper.IsLinux)
            {
                RemoveDirectoryRights(directory, breakInheritance);
                FileInfo[] files = directory.GetFiles();
                DirectoryInfo[] subDirectories = directory.GetDirectories();

                foreach (var file in files)
                {
                    RemoveFileRights(file);
                }

                foreach (var dir in subDirectories)
                {
                    RemoveAllFSORights(dir, false);
                }
            }
        }

        /// <summary>
        /// First sets the inheritance mode, writes it and reads the descriptor again. It then
        /// removes every rule, explicit or inherited, whose identity is not the account running
        /// this process, so the process keeps its own access.
        /// </summary>
        internal static void RemoveDirectoryRights(DirectoryInfo directory, bool breakInheritance)
        {
            // Platform check
            if (!PlatformHelper.IsLinux)
            {
                // Get a DirectorySecurity object that represents the 
                // current security settings.
                DirectorySecurity dSecurity = directory.GetAccessControl();

                // Set InheritanceFlag.Inherit = false to block inheritance from parent

                if (breakInheritance)
                {
                    // Blocks inheritance and throws away the inherited rules instead of copying
                    // them as explicit ones.
                    dSecurity.SetAccessRuleProtection(true, false);
                }
                else
                {
                    // Turns inheritance back on; the second argument has no effect when
                    // unprotecting.
                    dSecurity.SetAccessRuleProtection(false, true);
                }

                // Must be written before re-reading, so the rule list below reflects the new
                // inheritance setting.
                directory.SetAccessControl(dSecurity);

                // Get fresh permissions to be sure to avoid Access check failure
                dSecurity = directory.GetAccessControl();

                // Get all explicit and inherited access rules
                var authorizationRuleCollection = dSecurity.GetAccessRules(true, true, typeof(NTAccount));

                // Remove all access rules except own
                foreach (AccessRule item in authorizationRuleCollection)
                {
                    // The NTAccount identity is converted back to a SID so it can be compared with
                    // the current process user's SID.
                    if (item.IdentityReference.Translate(typeof(SecurityIdentifier)) != WindowsIdentity.GetCurrent().User)
                    {
                        // Removes every rule for that identity with the same allow/deny type, not
                        // only this one rule.
                        dSecurity.RemoveAccessRuleAll((FileSystemAccessRule)item);
                    }
                }

                // Set the new access settings.
                directory.SetAccessControl(dSecurity);
            }
        }

        /// <summary>
        /// Wraps the path in a FileInfo. The overload below repeats the platform check.
        /// </summary>
        internal static void RemoveFileRights(string filename)
        {
            // Platform check
            if (!PlatformHelper.IsLinux)
            {
                FileInfo file = new FileInfo(filename);
                RemoveFileRights(file);
            }
        }

        /// <summary>
        /// Turns inheritance on, writes, reads again, then removes explicit rules for every account
        /// except the process user. The result is inherited rules plus the current user's explicit
        /// rules.
        /// </summary>
        internal static void RemoveFileRights(FileInfo file)
        {
            // Platform check
            if (!PlatformHelper.IsLinux)
            {
                FileSecurity fileSecurity = file.GetAccessControl();
                // Turns inheritance on. The second argument is ignored when unprotecting.
                fileSecurity.SetAccessRuleProtection(false, true);
                file.SetAccessControl(fileSecurity);

                // Get fresh permissions to be sure to avoid Access check failure
                fileSecurity = file.GetAccessControl();

                // Get all explicit access rules
                var authorizationRuleCollection = fileSecurity.GetAccessRules(true, false, typeof(SecurityIdentifier));


                // Remove all explicit access rules except own
                foreach (FileSystemAccessRule item in authorizationRuleCollection)
                {
                    if (item.IdentityReference.Translate(typeof(SecurityIdentifier)) != WindowsIdentity.GetCurrent().User)
                    {
                        fileSecurity.RemoveAccessRuleAll(item);
                    }
                }

                // Set the new access settings.
                file.SetAccessControl(fileSecurity);
            }
        }

        /// <summary>
        /// Returns true when the set of identities in the directory's explicit and inherited rules
        /// equals the set in userList, whether the rules allow or deny. Example: userList [A,B] and
        /// rules for A, A, B gives true; rules for A, B, C fails in the first loop; rules for A
        /// only fails in the second. An empty userList passes only if the directory has no rules.
        /// </summary>
        internal static bool CheckRights(List<SecurityIdentifier> userList, DirectoryInfo directory)
        {
            // Get a DirectorySecurity object that represents the 
            // current security settings.
            DirectorySecurity dSecurity = directory.GetAccessControl();

            AuthorizationRuleCollection rules =
                dSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));

            // Check if all found rights could be found in the given userList
            foreach (AccessRule item in rules)
            {
                // The rules were fetched as SecurityIdentifier, so the cast succeeds. Contains
                // compares SIDs by value.
                if (!userList.Contains(item.IdentityReference as SecurityIdentifier))
                    return false;
            }

            // Check if all entries in the userList hasa rule in th given directory
            bool found;
            // Checks the other direction: each listed SID must own at least one rule.
            foreach (var user in userList)
            {
                found = false;
                foreach (AuthorizationRule rule in rules)
                {
                    if (rule.IdentityReference as SecurityIdentifier == user)
                        found = true;
                }

                if (!found)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Tries the domain context, then the machine context. If both fail, it resolves the name
        /// and retries once. corrected stops further retries. Exceptions from either context, such
        /// as building a domain context on a machine outside a domain, are logged and count as
        /// invalid.
        /// </summary>
        internal static bool ValidateCredentials(string username, string password, bool corrected = false)
        {
            bool valid = false;

            try
            {
                using (PrincipalContext pc = new PrincipalContext(ContextType.Domain))
                {
                    _log.DebugFormat("Validation for in domain-context: {0}", username);
                    valid = pc.ValidateCredentials(username, password);
                }
            }
            catch(Exception ex)
            {
                _log.DebugFormat("Could not validate credentials in domain context for user {0}. Details: {1}", username, ex.ToString());
            }

            if (!valid )
            {
                try
                {
                    using (PrincipalContext pc = new PrincipalContext(ContextType.Machine))
                    {
                        // A leading ".\" means a local account, and the machine context expects
                        // the bare name.
                        if (username.StartsWith(@".\"))
                        {
                            // Replace removes every ".\" in the string, not only the prefix;
                            // ".\alice" becomes "alice".
                            username = username.Replace(@".\","");
                        }

                        _log.DebugFormat("Validation for in machine-context:{0}", username);
                        valid = pc.ValidateCredentials(username, password);
                    }
                }
                catch (Exception ex)
                {
                    _log.DebugFormat("Could not validate credentials in machine context for user {0}. Details: {1}", username, ex.ToString());
                }
            }

            if (!valid && !corrected)
            {
                _log.DebugFormat("Trying to find correct username for {0}", username);

                string testUsername = GetNTAccountStringFromName(username);

                if (!string.IsNullOrEmpty(testUsername))
                {
                    _log.DebugFormat("Found possible correct username {0} for {1}. Start revalidation.", testUsername, username);
                    // Passing corrected=true limits the recursion to one extra level.
                    valid = ValidateCredentials(testUsername, password, true);
                }

                
            }

            return valid;
        }
        
        internal static SecurityIdentifier GetLocalUserSid(string username)
        {
            SecurityIdentifier userSid = new SecurityIdentifier(WellKnownSidType.NullSid, null);

            string searchmachine = string.Empty;

            string user = username;

            // The part count decides the format. ".\bob" splits into [".", "BOB"] (2 parts);
            // "a\b@c" has 3 parts and is rejected below.
            if (username.ToUpper().Split('\\', '@').Length == 2)
            {
                // Search for username
                if (username.Contains('@'))
                {
                    // User entered, user@maschine
                    searchmachine = username.ToUpper().Split('\\', '@')[1];
                    user = username.ToUpper().Split('\\', '@')[0];
                }
                else
                {
                    searchmachine = username.ToUpper().Split('\\', '@')[0];
                    user = username.ToUpper().Split('\\', '@')[1];
                }
                
                // Example: "localhost\bob" goes on as "BOB", while "OTHER\bob" returns NullSid.
                // With a prefix, the user part is upper-cased.
                if (searchmachine.Equals(Environment.MachineName, StringComparison.CurrentCultureIgnoreCase) || searchmachine.Equals(".") || searchmachine.Equals("localhost", StringComparison.CurrentCultureIgnoreCase))
                {
                    username = user;
                    
                    _log.DebugFormat("Found correct Maschinename {0}", Environment.MachineName);
                }
                else
                {
                    _log.WarnFormat("{0} is not an expected maschinename. Expected names [{1} or .]", searchmachine, Environment.MachineName);
                    _log.Warn("Wrong format (use <domain|maschine>\\user or .\\user) or no local domain");
                    return userSid;
                }
            }
            else if (username.ToUpper().Split('\\', '@').Length == 1)
            {
                // assuming to gather information for a local user
            }
            else
            {
                _log.Warn("Wrong format (use <domain|maschine>\\user or .\\user) or no local domain");
                return userSid;
            }

            _log.Info("gathering information for local account:" + username);
            try
            {
                // Children.Find throws when no User object has that name; the catch below turns
                // that into NullSid.
                DirectoryEntry directoryRoot = new DirectoryEntry("WinNT://" + Environment.MachineName);
                DirectoryEntry userEntry = directoryRoot.Children.Find(username, "User");
                
                _log.Info("Path:" + userEntry.Path);
                PropertyValueCollection propertyValues = userEntry.Properties["objectsid"];
                // objectsid holds the binary SID; only the first value is read.
                byte[] sid = (byte[])propertyValues[0];
                
                SecurityIdentifier sidentif = new SecurityIdentifier(sid, 0);

                _log.Info("SID:" + sidentif.ToString());
                
                // The translation is only used for logging, but it runs before userSid is set. If
                // it throws, NullSid is returned even though a SID was read.
                NTAccount mi = (sidentif.Translate(typeof(NTAccount)) as NTAccount);
                
                _log.Info("Result:" + mi.ToString());

                userSid = sidentif;
            }
            catch (Exception)
            {
                _log.WarnFormat("could not find local user {0}", username);
            }
            return userSid;
        }

        internal static SecurityIdentifier GetDomainUserSid(string username)
        {
            _log.Info("gathering information for domain account:" + username);

           

            SecurityIdentifier retSID = new SecurityIdentifier(WellKnownSidType.NullSid, null);

            string searchDomain = string.Empty;

            string searchDomainUser = username;

            if (username.ToUpper().Split('\\', '@').Length == 2)
            {
                // Search for enteredDomainUser
                if (username.Contains('@'))
                {
                    // User entered, user@domain
                    searchDomain = username.ToUpper().Split('\\', '@')[1];
                    _log.Debug("Domain entered:" + searchDomain);
                    searchDomainUser = username.ToUpper().Split('\\', '@')[0];
                    _log.Debug("User entered:" + searchDomainUser);
                }
                else
                {
                    searchDomain = username.ToUpper().Split('\\', '@')[0];
                    _log.Debug("Domain entered:" + searchDomain);
                    searchDomainUser = username.ToUpper().Split('\\', '@')[1];
                    _log.Debug("User entered:" + searchDomainUser);
                }
            }
            else if (username.ToUpper().Split('\\', '@').Length == 1)
            {
                // no domain entered, using the domain of this machine
            }
            else
            {
                _log.Warn("Wrong format (use <domain|machine>\\user or .\\user) or no local domain");
                return retSID;
            }
            

            try
            {
                // Empty when the machine has no DNS domain, which leads to the "could not get"
                // branch below.
                string FQDN = IPGlobalProperties.GetIPGlobalProperties().DomainName;

                if (!string.IsNullOrEmpty(searchDomain))
                {
                    // When the resolver raises DirectoryServicesCOMException, this returns the
                    // exception message instead of a domain name.
                    FQDN = FriendlyDomainToLdapDomain(searchDomain);
                }

                _log.Debug("FQDN(unformated):" + FQDN);

                if (!String.IsNullOrEmpty(FQDN))
                {
                    string DomainPath = FQDN.Replace(".", ",DC=");
                    DomainPath = string.Format("LDAP://DC={0}", DomainPath);

                    _log.Info("FQDN:" + DomainPath);

                    DirectoryEntry entry = new DirectoryEntry(DomainPath);

                    // Escapes LDAP filter special characters as hex. Backslash goes first so the
                    // backslashes added by later escapes are not escaped again; "a*b" becomes
                    // "a\2ab".
                    string escapedDomainUser = searchDomainUser.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");

                    DirectorySearcher search = new DirectorySearcher(entry);
                    search.Filter = String.Format("(&(objectCategory=user)(SAMAccountName={0}))", escapedDomainUser);

                    SearchResultCollection results = search.FindAll();
                    // Exactly one match is required. Zero or several matches give NullSid with a
                    // warning.
                    if (results.Count == 1)
                    {
                        _log.Info("Path:" + results[0].Path);
                        ResultPropertyValueCollection rpc = results[0].Properties["objectsid"];
                        byte[] sid = (byte[])rpc[0];

                        SecurityIdentifier sidentif = new SecurityIdentifier(sid, 0);

                        _log.Info("SID:" + sidentif.ToString());

                        // Used only for logging. If translation throws, the outer catch returns
                        // NullSid despite the match.
                        NTAccount mi = (sidentif.Translate(typeof(NTAccount)) as NTAccount);

                        _log.Info("Result:" + mi.ToString());

                        retSID = sidentif;
                    }
                    else
                    {
                        _log.WarnFormat("could not found any user or found more than one user with the same name. Results={0}", results.Count);
                    }

                }
                else
                {
                    _log.Warn("Could not get full qualified domain name");
                }
            }
            catch (Exception ex)
            {
                _log.Warn("could not query domainserver for search", ex);
            }
            return retSID;
        }
        /// <summary>
        /// Gives the DNS name of the named domain. Exceptions other than
        /// DirectoryServicesCOMException reach the caller.
        /// </summary>
        internal static string FriendlyDomainToLdapDomain(string friendlyDomainName)
        {
            string cn = null;
            try
            {
                var context = new DirectoryContext(DirectoryContextType.Domain,
                   friendlyDomainName);

                Domain domain = Domain.GetDomain(context);

                cn = domain.Name;
            }
            catch (DirectoryServicesCOMException e)
            {
                cn = e.Message.ToString();
            }

            return cn;
        }

        internal static bool IsNullSid(SecurityIdentifier sid)
        {
            // NullSid is the "not found" marker used by every lookup in this class. == compares by
            // value.
            return sid == new SecurityIdentifier(WellKnownSidType.NullSid, null);
        }


        internal static string GetNTAccountStringFromName(string userName)
        {
            try
            {
                SecurityIdentifier sidentif = GetDomainOrLocalUser(userName);

                if (!IsNullSid(sidentif))
                {
                    return (sidentif.Translate(typeof(NTAccount)) as NTAccount).ToString();
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup as above, but returns the SID itself; null replaces the NullSid marker and
        /// any exception.
        /// </summary>
        internal static SecurityIdentifier GetSIDFromName(string userName)
        {
            try
            {
                SecurityIdentifier sidentif = GetDomainOrLocalUser(userName);

                if (!IsNullSid(sidentif))
                {
                    return sidentif;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        internal static string NormalizeUsername(string userName)
        {
            return userName;
        }

        /// <summary>
        /// Always queries both the local and the domain directory. A local match wins, with a
        /// warning if both match; for example, "alice" existing locally and in the domain gives the
        /// local SID. If neither matches, NullSid is returned and an error is logged.
        /// </summary>
        internal static SecurityIdentifier GetDomainOrLocalUser(string username)
        {
            SecurityIdentifier sidentif = new SecurityIdentifier(WellKnownSidType.NullSid, null);
            SecurityIdentifier localUserSid = SecurityHelper.GetLocalUserSid(username);
            SecurityIdentifier domainUserSid = SecurityHelper.GetDomainUserSid(username);

            if (!SecurityHelper.IsNullSid(domainUserSid) || !SecurityHelper.IsNullSid(localUserSid))
            {
                if (SecurityHelper.IsNullSid(localUserSid))
                {
                    NTAccount mi = (domainUserSid.Translate(typeof(NTAccount)) as NTAccount);

                    _log.Info("domain user found:" + mi.ToString());
                    sidentif = domainUserSid;
                }
                else
                {
                    NTAccount mi = (localUserSid.Translate(typeof(NTAccount)) as NTAccount);

                    if (!SecurityHelper.IsNullSid(domainUserSid) && !SecurityHelper.IsNullSid(localUserSid))
                        _log.Warn("local and domain user found! assuming localuser is right with:" + mi.ToString());
                    else
                        _log.Info("local user found:" + mi.ToString());
                    sidentif = localUserSid;
                }
                return sidentif;
            }
            else
            {
                _log.Error("could not found any user with the name:" + username);
                return sidentif;
            }
        }
        #endregion
        #region FullUserAccessHelper
        /// <summary>
        /// Splits on ';', drops "nobody" entries (any case) and parses the rest as SID strings,
        /// silently skipping entries that fail. Except also removes duplicates.
        /// "S-1-5-32-544;nobody;junk;S-1-5-32-544" gives one SID, and an empty string gives an
        /// empty list.
        /// </summary>
        internal static List<SecurityIdentifier> LoadFullAccessUserList(string sidFullString)
        {
            List<SecurityIdentifier> identifiers = new List<SecurityIdentifier>();
            List<string> exceptStringList = new List<string>();

            exceptStringList.Add("nobody");

            var sidList = sidFullString.Split(';').Except(exceptStringList, StringComparer.OrdinalIgnoreCase).ToList();

            SecurityIdentifier id;
            foreach (var item in sidList)
            {
                try
                {
                    id = new SecurityIdentifier(item);
                    identifiers.Add(id);
                }
                catch (Exception)
                {
                }
            }
            return identifiers;
        }
        #endregion

        /// <summary>
        /// Queries WMI root\cimv2 on localhost for the service whose display name matches, and
        /// returns its StartName account. It returns "" unless exactly one service matches.
        /// </summary>
        internal static string GetUserForService(string serviceName)
        {
            string scope = @"root\cimv2";
            // A null name is treated as empty. Backslashes and single quotes are escaped so the
            // name stays inside the WQL string literal.
            string escapedServiceName = (serviceName ?? string.Empty).Replace(@"\", @"\\").Replace("'", @"\'");
            string query = string.Format("select * from Win32_Service where Displayname='{0}'", escapedServiceName);
            string username = "";
            ManagementScope ms = new ManagementScope(string.Format(@"\\{0}\{1}", "localhost", scope));
            ms.Connect();
            ManagementObjectSearcher mos = new ManagementObjectSearcher(ms, new ObjectQuery(query));
            ManagementObjectCollection moc = mos.Get();
            if (moc.Count == 1)
            {
                foreach (ManagementObject obj in moc)
                {
                    username = obj.GetPropertyValue("StartName").ToString();
                }
            }
            if (username.Contains(@".\"))
            {
                // ".\svc" becomes "HOST\svc" using this machine's name; every ".\" in the string
                // is replaced.
                username = username.Replace(@".\", System.Environment.MachineName + @"\");
            }
            return username;
        }
    }


}
