using System.ComponentModel;

using System.Runtime.InteropServices;

using System.Security;
using System.Security.Principal;


namespace cyravik.Admin.Helpers
{
    /// <summary>
    /// Checks Windows credentials through LogonUser and returns the resulting identity, or throws
    /// SecurityException.
    /// </summary>
    public static class LogonHelper {
        
        /// This Declaration is needed for the LogonUser function that is imported from the Win32-DLL
        /// This function tries to logon a specified user with the password. you have to specify the
        /// logon type and the logon provider.
        /// Username-String
        /// Additional authority information (domain for domain logins)
        /// Password-String
        /// Logon-Type (Interactive, Batch, Service, Network, Cleartext)
        /// Logon-Provider (Default, WinNT, WinNT35, WinNT40, WinNT50)
        /// Pointer to the Token-Value (Intptr) that is returned upon success
        /// True if the logon was successful, false otherwise
        [DllImport("advapi32.dll", SetLastError=true)]
        static extern bool LogonUser(string principal, string authority, string password, LogonTypes logonType, LogonProviders logonProvider, out System.IntPtr token);
        
        /// This declaration is needed for the CloseHandle function that is being imported from
        /// the Win32-DLL
        /// This function closes an open object handle.
        /// Handle the needs to be closed ( the windows identity in our case)
        /// True if successful, false otherwise
        [DllImport("kernel32.dll", SetLastError=true)]
        private static extern bool CloseHandle(System.IntPtr handle);

        /// Method that checks if a user is a valid Windows user.
        /// User-Name
        /// Password
        /// Domain
        /// Throws a SecurityException if the logon-procedure was not successful,
        /// otherwise an Instance of WindowsIdentity is returned.
        public static WindowsIdentity IsValidWindowsLogin(string userName, string userPassword, string userDomain) {
            // first try a network logon
            if (!string.IsNullOrEmpty(userName) && (userName.IndexOfAny(new[] { '@', '\\' }) > 0)) {
                userDomain = null;
            }
            var loginOK = false;
            System.IntPtr token;
            var wi = default(WindowsIdentity);
            // The network logon is tried first. The interactive logon is tried only if it fails.
            loginOK = LogonUser(userName, userDomain, userPassword, LogonTypes.Network, LogonProviders.Default, out token);
            if (!loginOK) {
                // in case of invalid network login, try an interactive logon
                loginOK = LogonUser(userName, userDomain, userPassword, LogonTypes.Interactive, LogonProviders.Default, out token);
            }
            if (loginOK) {
                // WindowsIdentity duplicates the token, so the handle can still be closed below.
                wi = new WindowsIdentity(token);
            }
            else {
                // SetLastError=true keeps this code valid. It reflects the last attempt, which
                // here is the interactive one.
                var ex = new Win32Exception(Marshal.GetLastWin32Error());
                throw new SecurityException("Error while authenticating user", ex);
            }
            // This is reached only on success, because failure throws above.
            if (token != System.IntPtr.Zero) CloseHandle(token);
            return wi;
        }

        /// This enum defines all possible logon types implemented by Windows. We only use
        /// Interactive or Network here!
        private enum LogonTypes : uint {
            
            /// <summary>
            /// These values go to LogonUser unchanged and must match the Windows logon type
            /// constants.
            /// </summary>
            Interactive = 2,
            
            Network = 3,

            Batch = 4,

            Service = 5,

            NetworkCleartext = 8,

            NewCredentials = 9
        }

        /// This enum defines all possible logon providers implemented by Windows. The Microsoft
        /// Documentation suggests to use the Default provider, since the other providers are not
        /// supported in future versions of Windows
        private enum LogonProviders : uint {
            
            /// <summary>
            /// These values go to LogonUser unchanged. Only Default is passed.
            /// </summary>
            Default = 0,
            
            WinNT35 = 1,

            WinNT40 = 2,

            WinNT50 = 3
        }
    }
}
