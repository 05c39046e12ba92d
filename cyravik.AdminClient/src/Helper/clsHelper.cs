using System;
using System.IO;
using log4net;

namespace cyravik.AdminClient.Helper
{
    public static class clsHelper
    {
        private static ILog _log = LogManager.GetLogger("cyravik.AdminClient");

        /// <summary>
        /// Empties the client's temp folder (%TEMP%\cyravik.AdminClient) when the client shuts
        /// down. Files still in use stay and are only logged.
        /// </summary>
        public static void ClearTempFolder()
        {
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "cyravik.AdminClient"));
            if (!folder.Exists)
                return;
            foreach (FileSystemInfo entry in folder.GetFileSystemInfos())
            {
                try
                {
                    if (entry is DirectoryInfo directory)
                        directory.Delete(true);
                    else
                        entry.Delete();
                }
                catch (Exception ex)
                {
                    _log.Warn($"Could not delete temp file {entry.FullName}", ex);
                }
            }
        }
    }
}
