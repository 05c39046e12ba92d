using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace cyravik.Admin.Helpers
{
    /// <summary>
    /// Small helpers of the admin service: application name and version, event log, directories
    /// and sizes.
    /// </summary>
    public static class clsHelper
    {
        private static readonly string _applicationName;
        private static readonly string _applicationVersion;

        static clsHelper()
        {
            var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(
                Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
            _applicationName = product?.Product ?? Assembly.GetExecutingAssembly().GetName().Name;
            _applicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static bool IsLinux
        {
            get { return PlatformHelper.IsLinux; }
        }

        public static string GetApplicationNameAndVersion()
        {
            return string.Format("{0} (Version {1})", _applicationName, _applicationVersion);
        }

        /// <summary>
        /// Writes to the system log: syslog on Linux, the Application event log on Windows.
        /// </summary>
        public static void WriteEventLogEntry(string logMessage, EventLogEntryType entryType)
        {
            if (IsLinux)
            {
                var sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_INFO;
                if (entryType == EventLogEntryType.Error) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_ERR;
                else if (entryType == EventLogEntryType.Warning) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_WARNING;
                Mono.Unix.Native.Syscall.syslog(Mono.Unix.Native.SyslogFacility.LOG_USER, sysloglevel, logMessage);
            }
            else
            {
                // Without the rights to create the event source the entry is dropped.
                try
                {
                    if (!EventLog.SourceExists(_applicationName))
                    {
                        EventLog.CreateEventSource(_applicationName, "Application");
                    }
                    EventLog.WriteEntry(_applicationName, logMessage, entryType);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Full path of a program found in the directories of PATH (or the file itself when it
        /// exists); null when it is not found.
        /// </summary>
        public static string GetFullPath(string fileName)
        {
            if (File.Exists(fileName))
            {
                return Path.GetFullPath(fileName);
            }

            var values = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            foreach (var path in values.Split(Path.PathSeparator))
            {
                var fullPath = Path.Combine(path, fileName);
                if (File.Exists(fullPath))
                {
                    return fullPath;
                }
            }
            return null;
        }

        /// <summary>
        /// The directory, created when it does not exist.
        /// </summary>
        public static DirectoryInfo GetDirectory(string path)
        {
            var di = new DirectoryInfo(path);
            if (!di.Exists)
            {
                di.Create();
            }
            return di;
        }

        /// <summary>
        /// Deletes the directory when it exists and holds no files or folders.
        /// </summary>
        public static void ClearDirectoryIfEmpty(string path)
        {
            var di = new DirectoryInfo(path);
            if (di.Exists && !di.EnumerateFileSystemInfos().Any())
            {
                di.Delete();
            }
        }

        /// <summary>
        /// Size in bytes of all files in the directory and its subdirectories.
        /// </summary>
        public static long DirectorySize(DirectoryInfo directory)
        {
            long size = directory.GetFiles().Sum(f => f.Length);
            foreach (var sub in directory.GetDirectories())
            {
                size += DirectorySize(sub);
            }
            return size;
        }

        /// <summary>
        /// Free bytes available on the drive with the given root.
        /// </summary>
        public static long GetTotalFreeSpace(string driveName)
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name.Equals(driveName, StringComparison.OrdinalIgnoreCase))
                {
                    return drive.AvailableFreeSpace;
                }
            }
            return -1;
        }

        /// <summary>
        /// A byte count as text with the largest fitting unit, e.g. "1.5 GB".
        /// </summary>
        public static string FormatBytes(long bytes)
        {
            string[] suffix = { "B", "KB", "MB", "GB", "TB" };
            int i = 0;
            double dblBytes = bytes;
            for (; i < suffix.Length - 1 && Math.Abs(dblBytes) >= 1024; i++)
            {
                dblBytes = dblBytes / 1024.0;
            }
            return string.Format("{0:0.##} {1}", dblBytes, suffix[i]);
        }

        /// <summary>
        /// The directory one level below the part the base folder and the path have in common:
        /// for base "C:\p" and path "C:\p\Server\bin\x.exe" it is "C:\p\Server". A path outside
        /// the base folder gives its own directory.
        /// </summary>
        public static string GetCommonDirectoryPlusNext(string baseFolder, string path)
        {
            var baseParts = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
            var full = Path.GetFullPath(path);
            var pathParts = full.Split(Path.DirectorySeparatorChar);
            var comparison = IsLinux ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            int common = 0;
            while (common < baseParts.Length && common < pathParts.Length && string.Equals(baseParts[common], pathParts[common], comparison))
            {
                common++;
            }
            if (common < baseParts.Length || common + 1 >= pathParts.Length)
            {
                return File.Exists(full) ? Path.GetDirectoryName(full) : full;
            }
            return string.Join(Path.DirectorySeparatorChar.ToString(), pathParts, 0, common + 1);
        }
    }
}
