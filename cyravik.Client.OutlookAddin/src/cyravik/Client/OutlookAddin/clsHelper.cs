using System;
using System.Linq;
using cyravik.Branding;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;

namespace cyravik.Client.OutlookAddin
{
    /// <summary>
    /// Provides common functions for other classes.
    /// </summary>
    public class clsHelper
    {
        /// <summary>
        /// Returns a string that represents a valid windows file name.
        /// </summary>
        /// <param name="subject">The original string.</param>
        /// <returns>A string that represents a valid windows file name.</returns>
        public static string GetDownloadFileNameWithoutExtension(string subject)
        {
            if (string.IsNullOrEmpty(subject)) return Properties.resStrings.NoSubject;
            else
            {
                // Only German umlauts, ß, ASCII letters, digits, whitespace and the few listed
                // symbols survive; everything else is dropped, including path separators and
                // colons. Example: "Re: Offer 12/3?" becomes "Re Offer 123".
                var r = new System.Text.RegularExpressions.Regex("[^äüößÄÜÖa-zA-Z0-9-#\\s\\.\\[\\]_]");
                string fileName = r.Replace(subject, "");

                // A subject made only of removed characters leaves an empty string, so it falls
                // back to the same placeholder as a missing subject.
                if (string.IsNullOrEmpty(fileName)) fileName = Properties.resStrings.NoSubject;
                // Names are capped at 160 characters, which leaves room for the folder path, a
                // "(n)" counter and the extension.
                if (fileName.Length > 160) fileName = fileName.Substring(0, 160);

                return fileName;
            }
        }
        /// <summary>
        /// Returns a unique file name with the specified extension.
        /// </summary>
        /// <param name="folder">The path of the folder to look inside.</param>
        /// <param name="fileExtension">The file extension.</param>
        /// <returns>A unique file name.</returns>
        public static string GetUniqueFileName(string folder, string fileExtension)
        {
            // The timestamp has one-second resolution, so two calls within the same second get the
            // same base name and rely on the counter to differ.
            return GetUniqueFileName(folder, DateTime.Now.ToString("yyyyMMddHHmmss"), fileExtension);
        }
        /// <summary>
        /// Returns a unique file name with the specified extension.
        /// </summary>
        /// <param name="folder">The path of the folder to look inside.</param>
        /// <param name="baseFileName">The new file name without file extension.</param>
        /// <param name="fileExtension">The file extension.</param>
        /// <returns>A unique file name.</returns>
        public static string GetUniqueFileName(string folder, string baseFileName, string fileExtension)
        {
            // Initialization
            int num = 0;
            FileInfo fi = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));
            DirectoryInfo di = new DirectoryInfo(folder);
            // Checking name
            while (fi.Exists)
            {
                num++;
                // The counter goes right before the extension, so fileExtension must include its
                // leading dot. Example: if "Report.msg" exists, the next free name is
                // "Report(1).msg", then "Report(2).msg".
                fi = new FileInfo(Path.Combine(folder, baseFileName + string.Format("({0}){1}", num, fileExtension)));
            }
            // No file is created here, so the name is only known to be free at the moment of the
            // check.
            return fi.FullName;
        }

        public static string GetTempFolder()
        {
            string tmpFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cyravik");
            tmpFolder = Path.Combine(tmpFolder, "temp");

            DirectoryInfo tmpDi = new DirectoryInfo(tmpFolder);
            if (!tmpDi.Exists)
            {
                // Create also builds the missing "cyravik" parent, so the first call on a fresh
                // profile works.
                tmpDi.Create();
            }

            return tmpFolder;
        }

        public static string GetOpenFolder()
        {
            // Build the folder path below the roaming application data folder
            string openFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            char sc = System.IO.Path.DirectorySeparatorChar;
            openFolderPath = openFolderPath + sc + "cyravik" + sc + "Open";

            DirectoryInfo di = new DirectoryInfo(openFolderPath);
            if (!di.Exists)
            {
                di.Create();
            }

            return openFolderPath;
        }

        public static string GetDVIMPORTFolder()
        {
            // Build the folder path below the roaming application data folder
            string dvFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            char sc = System.IO.Path.DirectorySeparatorChar;
            dvFolderPath = dvFolderPath + sc + "cyravik" + sc + "dvimport";

            DirectoryInfo di = new DirectoryInfo(dvFolderPath);
            if (!di.Exists)
            {
                di.Create();
            }

            return dvFolderPath;
        }

        /// <summary>
        /// Gets an image from the current assembly.
        /// </summary>
        /// <param name="imageName">The name of the image resource.</param>
        /// <returns>An image object that represents an image embedded in the source code.</returns>
        public static System.Drawing.Image GetImageResource(string imageName)
        {
            try
            {
                // Resources are looked up in the caller's assembly, not necessarily this one.
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetCallingAssembly();
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager("cyravik.Client.OutlookAddin.Properties.resImages", assembly);
                // A missing resource set, an unknown name or a non-image resource all end up
                // returning null.
                System.Drawing.Image i = (System.Drawing.Image)rm.GetObject(imageName);
                if (i != null) return i;
                else return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Attempts to start the dvRunQuery application with the specified command line arguments.
        /// </summary>
        /// <remarks>
        /// Locating dvRunQuery: 
        /// First searches for the 32 bit cyravik client installation path in 
        /// the registry [HKLM]\SOFTWARE\cyravik\cyravik.Client\AppPath. When it 
        /// exists the DVRunQuery will be assumed to exist in the same folder.
        /// If nothing is found in the registry, the add-in assumes that it and
        /// the application it starts are in the same folder structure.
        /// </remarks>
        /// <param name="cmdLineArgs">The command line arguments.</param>
        internal static void StartDvRunQueryProcess(string cmdLineArgs)
        {
            // Attempt to locate the application
            string dvRunQueryPath = null;

            // Try the 32bit registry
            RegistryKey LocalMachine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            // The 32-bit registry view is read explicitly, so the same key is found whether the
            // host process runs as 32 or 64 bit.
            RegistryKey localKey = LocalMachine32.OpenSubKey(@"Software\cyravik\cyravik.Client");
            if (localKey != null)
            {
                object dvAppLocObj = localKey.GetValue("AppPath", null);
                if (dvAppLocObj != null)
                {
                    var dvAppPath = dvAppLocObj.ToString();
                    // AppPath must name an existing file; only its folder is used to look for
                    // dvRunQuery.exe.
                    if (File.Exists(dvAppPath))
                    {
                        var dvAppPathInfo = new FileInfo(dvAppPath);
                        var test = new FileInfo(Path.Combine(dvAppPathInfo.DirectoryName, "dvRunQuery.exe"));
                        if (test.Exists) dvRunQueryPath = test.FullName;
                    }
                }
            }

            if (dvRunQueryPath == null)
            {
                // This is the path of the assembly file
                string outlookAddinDebugPath = Assembly.GetExecutingAssembly().Location;
                // This is the grandparent folder of the folder the assembly is in
                var dvRunQueryInfo = new FileInfo(Path.Combine(Directory.GetParent(outlookAddinDebugPath).Parent.Parent.FullName, "dvRunQuery.exe"));
                // If neither location has the tool, nothing is started and no error is raised.
                if (dvRunQueryInfo.Exists) dvRunQueryPath = dvRunQueryInfo.FullName;
            }

            // Start the application
            if (!string.IsNullOrEmpty(dvRunQueryPath) && File.Exists(dvRunQueryPath))
            {
                // Start the dvrunQuery process with the command line args
                // Create an executable info object for the application
                Process dvRunQuery = new Process();
                dvRunQuery.StartInfo.FileName = dvRunQueryPath;
                // Arguments are passed through as one string, so the caller must quote values that
                // contain spaces.
                dvRunQuery.StartInfo.Arguments = cmdLineArgs;
                // A failed start throws to the caller.
                dvRunQuery.Start();
            }
            
        }
    }
}
