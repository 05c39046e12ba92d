using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Provides a class for collecting AD informations
    /// </summary>
    public static class AccountManagementHelper
    {
        /// <summary>
        /// One static logger shared by every call; it is the only state the class holds.
        /// </summary>
        private static log4net.ILog _log = log4net.LogManager.GetLogger ("cyravik.Server");

        /// <summary>
        /// Returns all groups for an user
        /// </summary>
        public static List<string> GetGroupsForUser(string domainName, string userName, WindowsIdentity wi)
        {
            // Despite its name, this list collects group names, not users; it is returned as is,
            // so callers get an empty list rather than null when nothing is found.
            var users = new List<string>();

            if (wi != null && wi.Groups != null)
            {
                // The identity name is split at the backslash, e.g. "CORP\alice" gives domain
                // "CORP" and user "alice".
                domainName = wi.Name.Split(new char[] { '\\' })[0];
                userName = wi.Name.Split(new char[] { '\\' })[1];
            }
            
            if (!string.IsNullOrEmpty(userName))
            {

                PrincipalContext oPrincipalContext = null;
                try
                {

                    // Both sides are uppercased so the comparison ignores case, e.g. "pc01"
                    // matches a machine named "PC01".
                    if (domainName.ToUpper () == Environment.MachineName.ToUpper ())
                    {

                        _log.DebugFormat("Search in machine context [{0}] for user {1}", domainName.ToString(), userName);

                        oPrincipalContext = new PrincipalContext(ContextType.Machine);

                    }
                    else
                    {

                        _log.DebugFormat("Search in domain context [{0}] for user {1}", domainName.ToString(), userName);

                        oPrincipalContext = new PrincipalContext(ContextType.Domain, domainName);

                    }

                    UserPrincipal oUserPrincipal = new UserPrincipal(oPrincipalContext);
                    // Setting only SamAccountName makes this principal a query-by-example filter
                    // for the searcher.
                    oUserPrincipal.SamAccountName = userName;

                    using (PrincipalSearcher oPrincipalSearcher = new PrincipalSearcher(oUserPrincipal))
                    {

                        // The type pattern skips both a null result and a match that is not a user
                        // account.
                        if (oPrincipalSearcher.FindOne() is UserPrincipal oUserPrincipalResult)
                        {
                            //now go through the autorizationgroups for the user
                            PrincipalSearchResult<Principal> oPrincipalSearchResult = oUserPrincipalResult.GetGroups(oPrincipalContext);

                            foreach (var oPrincipal in oPrincipalSearchResult)
                            {

                                // Both known context types are prefixed with the user's domain or
                                // machine name, not the group's own; for user CORP\alice and group
                                // "Staff" the entry is "CORP\Staff".
                                if (oPrincipal.ContextType == ContextType.Machine)
                                {
                                    users.Add(string.Format("{0}\\{1}", domainName, oPrincipal.SamAccountName));
                                }
                                else if (oPrincipal.ContextType == ContextType.Domain)
                                {
                                    users.Add(string.Format("{0}\\{1}", domainName, oPrincipal.SamAccountName));
                                }
                                else
                                {
                                    _log.DebugFormat("GetGroupsForUser: Cannot read AD group context for group: {0}, context type: {1}", oPrincipal.Name, oUserPrincipalResult.ContextType.ToString());
                                }
                            }
                        }
                        else
                        {
                            _log.DebugFormat("GetGroupsForUser: Could not find user principal {0}", userName);
                        }

                    }
                }
                catch (PrincipalServerDownException ex)
                {

                    _log.ErrorFormat("Could not lookup user {0}. Please check name of domain when using a Active-Directory or name of machine when using no domain. Details: {1}", userName, ex);

                }
                catch (DirectoryServicesCOMException ex)
                {

                    _log.ErrorFormat("Could not lookup user {0}. Please ensure that cyravik.Server is running under a domain account. Details: {1}", userName, ex);

                }
                catch (Exception ex)
                {

                    _log.ErrorFormat("Could not lookup user {0}. Details: {1}", userName, ex);

                }
                finally
                {
                    // Runs on success and on every caught error; the context is still null if its
                    // constructor threw.
                    oPrincipalContext?.Dispose();
                }

            }


            if (users.Count > 0)
            {
                _log.DebugFormat("Determined ActiveDirectory groups for user {0}\\{1}: {2}", domainName, userName, string.Join(", ", users));
            }
            else
            {
                _log.DebugFormat("No ActiveDirectory groups found for user {0}\\{1}", domainName, userName);
            }

            // Empty when userName was empty, the user was not found, or a lookup error was caught.
            return users;
        }
    }
}
