/*
 * Manages local Windows accounts for service use, through the machine principal context and, for
 * logon rights, the native LSA policy API. Account creation logs its failures and returns false,
 * while the group and rights methods let exceptions reach the caller. Each method opens and
 * disposes its own context or policy handle, so the methods share no state except the logger.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace cyravik.Admin.Helpers
{
    /// <summary>
    /// Local Windows accounts for the product services: create them, put them into or out of the
    /// local administrators, grant the right to log on as a service.
    /// </summary>
    public static class AccountManagementHelper
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Admin");

        /// <summary>
        /// Creates the local account unless it exists; true when it exists afterwards.
        /// </summary>
        public static bool CreateLocalWindowsAccount(string username, string password, string displayName, string description, bool canChangePwd, bool pwdExpires)
        {
            try
            {
                using (var context = new PrincipalContext(ContextType.Machine))
                {
                    // An existing account counts as success and is left unchanged, so its
                    // password, name and flags are not updated.
                    if (UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, username) != null)
                        return true;

                    using (var user = new UserPrincipal(context))
                    {
                        user.SetPassword(password);
                        user.DisplayName = displayName;
                        user.Name = username;
                        user.Description = description;
                        // The flags are stored negated: canChangePwd true gives
                        // UserCannotChangePassword false, and pwdExpires false gives
                        // PasswordNeverExpires true.
                        user.UserCannotChangePassword = !canChangePwd;
                        user.PasswordNeverExpires = !pwdExpires;
                        user.Save();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Could not create local account " + username + ". Details:", ex);
                return false;
            }
        }

        public static void AddAccountToLocalAdminGroup(string username)
        {
            using (var context = new PrincipalContext(ContextType.Machine))
            using (var group = GroupPrincipal.FindByIdentity(context, IdentityType.Sid, new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Value))
            {
                var user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, username);
                // An unknown user, or one already in the group, leaves the group unsaved, so
                // repeated calls do nothing.
                if (user != null && !group.Members.Contains(user))
                {
                    group.Members.Add(user);
                    group.Save();
                }
            }
        }

        public static void RemoveAccountFromLocalAdminGroup(string username)
        {
            using (var context = new PrincipalContext(ContextType.Machine))
            using (var group = GroupPrincipal.FindByIdentity(context, IdentityType.Sid, new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Value))
            {
                var user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, username);
                if (user != null && group.Members.Contains(user))
                {
                    group.Members.Remove(user);
                    group.Save();
                }
            }
        }

        #region LSA

        /// <summary>
        /// Sequential Unicode layout makes Buffer marshal as a pointer to a UTF-16 string, matching
        /// the native counted-string struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LSA_UNICODE_STRING
        {
            /// <summary>
            /// Length and MaximumLength are byte counts, not character counts.
            /// </summary>
            public ushort Length;
            public ushort MaximumLength;
            public string Buffer;
        }

        /// <summary>
        /// Access masks combined when opening the policy in GrantLogonAsServiceRight.
        /// </summary>
        private const int POLICY_CREATE_ACCOUNT = 0x00000010;
        private const int POLICY_LOOKUP_NAMES = 0x00000800;

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, int desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        /// <summary>
        /// Grants the account the right SeServiceLogonRight (log on as a service).
        /// </summary>
        public static void GrantLogonAsServiceRight(string accountName)
        {
            // Translate throws when the name cannot be resolved to an account, before any policy
            // handle is opened.
            var sid = (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
            var sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);

            var attributes = new LSA_OBJECT_ATTRIBUTES();
            IntPtr policy;
            // IntPtr.Zero as the system name targets the local machine; a nonzero result is an NT
            // status, converted to a Win32 error code for the exception.
            uint status = LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out policy);
            if (status != 0)
                throw new Win32Exception(LsaNtStatusToWinError(status));
            try
            {
                const string right = "SeServiceLogonRight";
                // For the 19-character right name, Length is 38 bytes and MaximumLength 40, which
                // leaves room for a terminator.
                var rights = new[] { new LSA_UNICODE_STRING { Buffer = right, Length = (ushort)(right.Length * 2), MaximumLength = (ushort)((right.Length + 1) * 2) } };
                status = LsaAddAccountRights(policy, sidBytes, rights, 1);
                if (status != 0)
                    throw new Win32Exception(LsaNtStatusToWinError(status));
            }
            finally
            {
                // The handle is closed even when adding the right fails.
                LsaClose(policy);
            }
        }

        #endregion
    }
}
