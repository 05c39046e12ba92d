using System;

namespace cyravik.AutoProfiler.Logic.Helper
{
    /// <summary>
    /// Hilfsklasse für die Erkennung der aktuellen Plattform
    /// </summary>
    public static class PlatformHelper
    {
        /// <summary>
        /// Prüft, ob die Anwendung auf einem Linux-System läuft
        /// </summary>
        public static bool IsLinux
        {
            get
            {
                var pid = (int)Environment.OSVersion.Platform;
                // Besides the Unix and MacOSX enum values, the raw value 128 is also treated as a
                // Unix-like platform, so the check compares integers.
                return pid == (int)PlatformID.MacOSX || pid == 128 || pid == (int)PlatformID.Unix;
            }
        }
    }
}
