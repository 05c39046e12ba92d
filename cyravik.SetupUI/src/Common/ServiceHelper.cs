/*
 * Builds, once at construction, a list of Windows services whose executable path starts with the
 * given install folder and whose file name begins with cyravik. or pg_ctl. Each match is wrapped
 * in a SvcWrapper. The two query methods then scan only that cached list: one checks whether a
 * pg_ctl.exe sits under a win-x32 folder, and the other reads the database version from
 * pg_ctl.exe.
 */
using cyravik.SetupUI.Common;
using cyravik.Admin.Helpers;
using cyravik.Contract.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace cyravik.SetupUI.Common
{
    /// <summary>
    /// Collects the Windows services whose executable lies under the install folder and is named
    /// cyravik.* or pg_ctl.*.
    /// </summary>
    public class ServiceHelper
    {
        List<SvcWrapper> _serviceList = null;
        string _installBaseFolder = null;


        public ServiceHelper(string installBaseFolder)
        {
            _serviceList = new List<SvcWrapper>();            
            var services = Service.GetInstances();
            
            foreach (Service service in services)
            {
                // An exception while reading or parsing one service's path drops only that
                // service, so the list can be partial.
                try
                {
                    var p = service.PathName;

                    if (string.IsNullOrEmpty(p))
                    {
                        continue;
                    }
                    // For a quoted path, only the text between the quotes is kept, so
                    // "C:\App\cyravik.Admin.exe" -run becomes C:\App\cyravik.Admin.exe; an opening
                    // quote with no closing quote skips the service, and unquoted paths are used
                    // whole.
                    if (p.StartsWith("\""))
                    {
                        p = p.Substring(1);
                        var endp = p.IndexOf('"');
                        if (endp > -1)
                        {
                            p = p.Substring(0, endp);
                        }
                        else
                        {
                            continue;
                        }

                    }
                    FileInfo fi = new FileInfo(p);
                    // The folder test is a case-insensitive string prefix on the resolved full
                    // path.
                    if (fi.FullName.StartsWith(installBaseFolder, StringComparison.CurrentCultureIgnoreCase)
                        && (fi.Name.StartsWith("cyravik.", StringComparison.CurrentCultureIgnoreCase)
                            || fi.Name.StartsWith("pg_ctl.", StringComparison.CurrentCultureIgnoreCase)
                            )
                        )
                    {
                        // Only cyravik.Admin.exe and pg_ctl.* services are marked to be started
                        // again after an update.
                        _serviceList.Add(new SvcWrapper() { ServiceFile = new FileInfo(p), Name = service.Name, ServiceInstance = service, StartMeAfterUpdate = (fi.Name.Equals("cyravik.Admin.exe", StringComparison.CurrentCultureIgnoreCase) || fi.Name.StartsWith("pg_ctl.", StringComparison.CurrentCultureIgnoreCase)) });
                    }
                }
                catch (Exception)
                {
                }
            }

            _installBaseFolder = installBaseFolder;
        }

        internal bool CheckForInstalled32BitDatabaseService()
        {
            bool is32BitDatabaseServiceInstalled = false;

            foreach (var s in this._serviceList)
            {
                if (s.ServiceFile.Name.Equals("pg_ctl.exe"))
                {
                    // These tests are case-sensitive, unlike the constructor's; for
                    // ...\win-x32\bin\pg_ctl.exe the folder is bin and its parent is win-x32,
                    // giving true, and once any entry matches the result stays true.
                    is32BitDatabaseServiceInstalled |= s.ServiceFile.Directory.Parent.Name.Equals("win-x32");
                }
            }
            return is32BitDatabaseServiceInstalled;
        }

        internal ProductVersion GetInstalledDatabaseVersion()
        {
            // Entries are checked in list order and the last one that applies wins: 0.0 if none
            // applies, 1.0 for a missing executable, or the product version of an existing
            // pg_ctl.exe.
            ProductVersion installedDatabaseVersion = new ProductVersion(0, 0);
            foreach (var s in this._serviceList)
            {
                if (File.Exists(s.ServiceFile.FullName))
                {
                    if (s.ServiceFile.Name.Equals("pg_ctl.exe"))
                    {
                        var v = FileVersionInfo.GetVersionInfo(s.ServiceFile.FullName);
                        installedDatabaseVersion = new ProductVersion(v.ProductVersion);
                    }
                }
                else
                {
                    installedDatabaseVersion = new ProductVersion(1, 0);
                }
            }

            return installedDatabaseVersion;
        }
    }



    class SvcWrapper
    {
        /// <summary>
        /// Service name
        /// </summary>
        internal string Name { get; set; }
        /// <summary>
        /// Service executable
        /// </summary>
        internal FileInfo ServiceFile { get; set; }
        /// <summary>
        /// Service instance
        /// </summary>
        internal Service ServiceInstance { get; set; }
        /// <summary>
        /// Indicates, wether or not the service must be started after an update of the services
        /// </summary>
        internal bool StartMeAfterUpdate { get; set; }

    }
}
