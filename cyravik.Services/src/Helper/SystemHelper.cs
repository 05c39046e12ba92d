/*
 * Checks a Windows user name and password by calling the native LogonUser, first with a network
 * logon and then, if that fails, with an interactive logon. On success it returns a
 * WindowsIdentity built from the token that LogonUser produced. If both attempts fail, it raises a
 * SecurityException that carries the Win32 error. The nested enums mirror the numeric logon type
 * and provider values passed to the native call.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

namespace cyravik.Services.Helper
{
    public class SystemHelper
    {
        enum LogonTypes : uint
        {
            Interactive = 2,
            Network = 3,
            Batch = 4,
            Service = 5,
            NetworkCleartext = 8,
            NewCredentials = 9
        }
        enum LogonProviders : uint
        {
            Default = 0, // default for platform (use this!)
            WinNT35,     // sends smoke signals to authority
            WinNT40,     // uses NTLM
            WinNT50      // negotiates Kerb or NTLM
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(
            string principal,
            string authority,
            string password,
            LogonTypes logonType,
            LogonProviders logonProvider,
            out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        public WindowsIdentity IsValidWindowsLogin(string userName, string userPassword, string userDomain)
        {
            // A name with '@' or '\' after its first character, such as "name@dom" or "DOM\name",
            // is taken to carry its own domain, so the separate domain argument is dropped. A
            // separator at position 0 keeps the domain.
            if (!string.IsNullOrEmpty(userName) && userName.IndexOfAny(new[] { '@', '\\' }) > 0)
            {
                userDomain = null;
            }

            bool logonSuccessfull = false;

            IntPtr tokenHandle;

            // first try network logon
            logonSuccessfull = LogonUser(userName, userDomain, userPassword, LogonTypes.Network, LogonProviders.Default, out tokenHandle);

            // If the network logon fails, the same credentials are retried with an interactive
            // logon. Only when both fail is the last Win32 error, read straight after the failing
            // call, wrapped in a SecurityException.
            if (!logonSuccessfull)
            {
                // interactive logon needs rights policy "" -> log on as batch job or "" -> log on locally

                // Batch job can't be used because it blanks impersonation context on returned identity
                logonSuccessfull = LogonUser(userName, userDomain, userPassword, LogonTypes.Interactive, LogonProviders.Default, out tokenHandle);


                if (!logonSuccessfull)
                {
                    Win32Exception LogonUserException = new Win32Exception(Marshal.GetLastWin32Error());
                    throw new System.Security.SecurityException("Error while authenticating user", LogonUserException);
                }
            }

            WindowsIdentity UserIdentity = new WindowsIdentity(tokenHandle);

            if (tokenHandle != IntPtr.Zero) CloseHandle(tokenHandle);

            return UserIdentity;
        }
    }
}
