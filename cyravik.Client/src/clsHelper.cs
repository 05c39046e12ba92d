using System;
using System.Collections.Generic;
using System.IO;
using cyravik.Client.Inbox;
using log4net;
using Microsoft.Win32;
using ServiceStack;

namespace cyravik.Client
{
    /// <summary>
    /// The client's folders (shared with the Office and Outlook add-ins and the viewer) and its
    /// inbox list in the registry.
    /// </summary>
    public static class clsHelper
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client");

        /// <summary>Registry key (HKCU) holding the client's inbox list as JSON.</summary>
        private const string InboxSettingsKey = @"Software\cyravik\cyravik.Client";
        private const string InboxSettingsValue = "InboxSettings";

        private static string GetFolder(Environment.SpecialFolder root, string name)
        {
            string folder = Path.Combine(Environment.GetFolderPath(root), "cyravik", name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>%APPDATA%\cyravik\dvimport: the default inbox the add-ins drop files into.</summary>
        public static string GetDVIMPORTFolder()
        {
            return GetFolder(Environment.SpecialFolder.ApplicationData, "dvimport");
        }

        /// <summary>%APPDATA%\cyravik\DVRUNQUERY: where dvRunQuery.exe writes its command files.</summary>
        public static string GetDVRUNQUERYFolder()
        {
            return GetFolder(Environment.SpecialFolder.ApplicationData, "DVRUNQUERY");
        }

        /// <summary>%LOCALAPPDATA%\cyravik\Open: opened and checked-out documents (the Office add-in looks here).</summary>
        public static string GetOpenFolder()
        {
            return GetFolder(Environment.SpecialFolder.LocalApplicationData, "Open");
        }

        /// <summary>%LOCALAPPDATA%\cyravik\temp: temporary files (the viewer's temp folder).</summary>
        public static string GetTempFolder()
        {
            return GetFolder(Environment.SpecialFolder.LocalApplicationData, "temp");
        }

        /// <summary>Empties the temp folder; files still in use stay and are only logged.</summary>
        public static void ClearTempFolder()
        {
            foreach (FileSystemInfo entry in new DirectoryInfo(GetTempFolder()).GetFileSystemInfos())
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

        /// <summary>
        /// The first free name of baseFileName + fileExtension in the folder, counting up
        /// "name(1).ext", "name(2).ext", …; fileExtension includes its dot.
        /// </summary>
        public static string GetUniqueFileName(string folder, string baseFileName, string fileExtension)
        {
            int num = 0;
            FileInfo fi = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));
            while (fi.Exists)
            {
                num++;
                fi = new FileInfo(Path.Combine(folder, baseFileName + string.Format("({0}){1}", num, fileExtension)));
            }
            return fi.FullName;
        }

        /// <summary>True when the folder holds no file and no subfolder (or does not exist).</summary>
        public static bool IsFolderEmpty(string folder)
        {
            return !Directory.Exists(folder) || Directory.GetFileSystemEntries(folder).Length == 0;
        }

        /// <summary>The stored inbox list, or null when none is stored.</summary>
        public static List<InboxConfigurationEntry> ReadInboxSettingsFromRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(InboxSettingsKey))
            {
                string json = key?.GetValue(InboxSettingsValue) as string;
                return string.IsNullOrEmpty(json) ? null : json.FromJson<List<InboxConfigurationEntry>>();
            }
        }

        public static void WriteInboxSettingsToRegistry(List<InboxConfigurationEntry> inboxes)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(InboxSettingsKey))
            {
                key.SetValue(InboxSettingsValue, inboxes.ToJson());
            }
        }
    }
}
