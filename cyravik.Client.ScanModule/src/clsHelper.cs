/*
 * Static helpers for the scan module. They create per-user working folders under the roaming
 * application data folder and build file names that do not collide. They also look up image
 * encoders, read embedded resource bytes and keep the window layout as JSON in the current user's
 * registry.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Reflection;
using System.Drawing.Drawing2D;
using ServiceStack;
using Microsoft.Win32;

using cyravik.Client.ScanModule.Helpers;

namespace cyravik.Client.ScanModule
{
    public class clsHelper
    {
        /// <summary>
        /// Creates %AppData%\cyravik\scan on first use. Callers always get an existing folder
        /// back.
        /// </summary>
        internal static string GetScanTempPath()
        {
            string appfolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cyravik");
            appfolder = Path.Combine(appfolder, "scan");
            DirectoryInfo di = new DirectoryInfo(appfolder);
            if (!di.Exists)
            {
                di.Create();
            }
            return appfolder;
        }
        /// <summary>
        /// Creates %AppData%\cyravik\dvImport on first use, like the scan folder.
        /// </summary>
        internal static string GetDvImportPath()
        {
            string appfolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cyravik");
            appfolder = Path.Combine(appfolder, "dvImport");
            DirectoryInfo di = new DirectoryInfo(appfolder);
            if (!di.Exists)
            {
                di.Create();
            }
            return appfolder;
        }

        public static string GetUniqueFileName(string folder, string fileExtension)
        {
            // The base name is the current local time formatted as yyyyMMddhhmmss, where hh is a
            // 12-hour clock. Two calls in the same second share a base and get numbered suffixes.
            return GetUniqueFileName(folder, DateTime.Now.ToString("yyyyMMddhhmmss"), fileExtension);
        }

        public static string GetUniqueFileName(string folder, string baseFileName, string fileExtension)
        {
            int nr = 0;
            FileInfo fi = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));
            DirectoryInfo di = new DirectoryInfo(folder);

            // Tries the plain name first, then puts a rising counter before the extension: for
            // base "scan" and ".pdf" it tries scan.pdf, scan(1).pdf, scan(2).pdf until one does
            // not exist. The name is only checked, and no file is created here.
            while (fi.Exists)
            {
                nr++;
                fi = new FileInfo(Path.Combine(folder, baseFileName + string.Format("({0}){1}", nr, fileExtension)));
            }
            return fi.FullName;
        }

        internal static ImageCodecInfo GetCodecForString(string type)
        {
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < info.Length; i++)
            {
                string ct = type.ToString();
                // Compares against the encoder's FormatDescription with exact, case-sensitive
                // equality, for example "JPEG" or "PNG"; returns null when no encoder matches.
                if (info[i].FormatDescription.Equals(ct))
                {
                    return info[i];
                }
            }
            return null;
        }

        internal static byte[] GetEmbeddedResource(string res)
        {
            Assembly dotNetProctorAssembly = Assembly.GetExecutingAssembly();
            string[] dotNetProctorResourceList = dotNetProctorAssembly.GetManifestResourceNames();

            foreach (string resourceName in dotNetProctorResourceList)
            {
                // Matches on the end of the manifest resource name, so the first name ending in
                // res wins. When none matches, a one-byte array is returned rather than null or an
                // empty array.
                if (resourceName.EndsWith(res))
                {
                    BinaryReader resourceReader = new BinaryReader(dotNetProctorAssembly.GetManifestResourceStream(resourceName));
                    return resourceReader.ReadBytes((int)dotNetProctorAssembly.GetManifestResourceStream(resourceName).Length);
                }
            }
            return new byte[1] { 0x00 };
        }

        public static void WriteWindowSettingsToRegistry(ClientWindowSettings settings)
        {
            ModifyRegistry myRegistry = new ModifyRegistry();
            myRegistry.ShowError = false;
            myRegistry.BaseRegistryKey = Registry.CurrentUser;
            // Stores the settings as one JSON string under the value name ScanWindowSettings,
            // which ReadWindowSettingsFromRegistry reads back.
            myRegistry.Write("ScanWindowSettings", settings.ToJson());
        }

        public static ClientWindowSettings ReadWindowSettingsFromRegistry()
        {
            ModifyRegistry myRegistry = new ModifyRegistry();
            myRegistry.ShowError = false;


            myRegistry.BaseRegistryKey = Registry.CurrentUser;

            ClientWindowSettings clientWindowSettings = null;

            clientWindowSettings = myRegistry.Read("ScanWindowSettings").FromJson<ClientWindowSettings>();

            // Without stored settings, the default window covers 60% of the width and height and
            // starts at 20% offsets, which centres it: 0.2 + 0.6 + 0.2 = 1.
            if (clientWindowSettings == null)
            {
                clientWindowSettings = new ClientWindowSettings
                {
                    Maximized = false,
                    DisplayNumber = null,
                    PercentageHeight = 0.6,
                    PercentageWidth = 0.6,
                    PercentageX = 0.2,
                    PercentageY = 0.2
                };
            }

            return clientWindowSettings;
        }
    }
}
