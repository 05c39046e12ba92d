using System;

namespace cyravik.Admin.Helpers
{
    /// <summary>
    /// Which operating system the admin service runs on; Windows-only operations refuse on Linux.
    /// </summary>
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
