/*
 * Reports whether the process runs on a Unix-like platform by testing the numeric value of
 * Environment.OSVersion.Platform.
 */
using System;
using System.Management;

namespace cyravik.DocumentServices.Helper
{
    public static class PlatformHelper
    {
        public static bool IsLinux // true if running on a Unix-like platform
        {
            get
            {
                int p = (int)Environment.OSVersion.Platform;
                return (p == 4) || (p == 6) || (p == 128);

            }
        }
    }
}
