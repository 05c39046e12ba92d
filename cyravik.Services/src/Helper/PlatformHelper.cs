/*
 * Reports whether the running platform counts as Linux by casting Environment.OSVersion.Platform
 * to int and comparing it with three fixed values.
 */
using System;
using System.Security.Policy;

namespace cyravik.Services.Helper
{
    public static class PlatformHelper
    {
        public static bool IsLinux
        {
            get
            {
                int p = (int)Environment.OSVersion.Platform;
                return (p == 4) || (p == 6) || (p == 128);
            }
        }
    }
}
