/*
 * Collects unrelated static helpers for the service. The static constructor reads the product name
 * and version from the executing assembly once. The name and version accessors and the event-log
 * writer all use those cached values, while the file, stream and platform helpers work on their
 * own.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

using log4net;

namespace cyravik.DocumentServices
{
    public static class clsHelper
    {
        private static string _applicationName;
        private static string _applicationVersion;
        private static int _versionMajor;
        private static int _versionMinor;

        static clsHelper()
        {
            AssemblyProductAttribute productAttribute =
                    (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
            _applicationName = productAttribute.Product;
            _applicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            _versionMajor = appVersion.Major;
            _versionMinor = appVersion.Minor;
        }

        public static string GetApplicationName()
        {
            return _applicationName;
        }

        public static string GetApplicationVersion()
        {
            return _applicationVersion;
        }

        public static string GetApplicationNameAndVersion()
        {
            return String.Format("{0} (Version {1})", GetApplicationName(), GetApplicationVersion());
        }

        public static int VersionMajor
        {
            get { return _versionMajor; }
        }
        public static int VersionMinor
        {
            get { return _versionMinor; }
        }

        internal static void WriteEventLogEntry(string infoMessage, EventLogEntryType entryType)
        {
            string appName = clsHelper.GetApplicationName();

            try
            {
                // The product name doubles as the event source and is registered under the
                // Application log on first use. Any exception is swallowed, so a logging failure
                // never reaches the caller.
                if (!EventLog.SourceExists(appName))
                    EventLog.CreateEventSource(appName, "Application");

                EventLog.WriteEntry(appName, infoMessage, entryType);
            }
            catch (Exception) { }
        }

        internal static string GetLogConfigFile()
        {
            // Location is the full path of the loaded assembly file, so the settings file sits
            // beside it; for example, Service.exe gives Service.exe.log4net.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly().Location;
            return assembly + ".log4net";
        }


        public static string GetUniqueFileName(string folder, string fileExtension)
        {
            // The base name is the current local time written as digits, from the year down to the
            // seconds.
            return GetUniqueFileName(folder, System.DateTime.Now.ToString("yyyyMMddhhmmss"), fileExtension);
        }

        /// <summary>
        /// fileExtension must include its leading dot. For example, if report.pdf exists,
        /// report(1).pdf is tried, then report(2).pdf, until a name not on disk is found, and that
        /// full path is returned.
        /// </summary>
        public static string GetUniqueFileName(string folder, string baseFileName, string fileExtension)
        {
            int number = 0;

            System.IO.FileInfo newFile = new System.IO.FileInfo(System.IO.Path.Combine(folder, baseFileName + fileExtension));
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(folder);

            while (newFile.Exists)
            {
                number++;
                newFile = new System.IO.FileInfo(System.IO.Path.Combine(folder, baseFileName + string.Format("({0}){1}", number, fileExtension)));
            }

            return newFile.FullName;
        }


        public static string GetMD5HashFromStream(System.IO.Stream fileStream)
        {
            // Hashes the stream from its current position to its end and renders the 16-byte
            // digest as 32 lowercase hex characters.
            MD5 md5Cryptoservice = new MD5CryptoServiceProvider();
            byte[] hash = md5Cryptoservice.ComputeHash(fileStream);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        public static bool IsLinux
        {
            get
            {
                // Compares the numeric PlatformID against three values; any match returns true.
                int p = (int)Environment.OSVersion.Platform;


                return (p == 4) || (p == 6) || (p == 128);
            }
        }
    }
}
