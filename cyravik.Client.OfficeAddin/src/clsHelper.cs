/*
 * Builds the per-user folder paths the add-in saves into, creating them when missing, and picks a
 * file name in a folder that no existing file uses yet.
 */
using System;
using System.IO;

namespace cyravik.Client.OfficeAddin
{
    public class clsHelper
    {
        /// <summary>
        /// The base name is the local time as fourteen digits; two calls within one second share
        /// it, and the numbering below keeps the names apart.
        /// </summary>
        public static String GetUniqueFileName(String folder, String fileExtension)
        {
            return GetUniqueFileName(folder, DateTime.Now.ToString("yyyyMMddHHmmss"), fileExtension);
        }
        public static String GetUniqueFileName(String folder, string baseFileName, String fileExtension)
        {
            // Remove extension from baseFileName.
            if (baseFileName.EndsWith(fileExtension, StringComparison.CurrentCultureIgnoreCase))
            {
                // Runs only when the base already ends in the given extension, so "Deck.ppt" with
                // ".ppt" becomes "Deck"; this call also drops any directory part.
                baseFileName = Path.GetFileNameWithoutExtension(baseFileName);
            }

            // Try baseFileName.ext, baseFileName(1).ext, etc... until we find one that doesn't exist.
            int n = 0;
            var fileInfo = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));
            var directoryInfo = new DirectoryInfo(folder);
            // Only checks for an existing file and never creates one; with "a.docx" and
            // "a(1).docx" present, n reaches 2 and "a(2).docx" is returned.
            while(fileInfo.Exists)
            {
                ++n;
                fileInfo = new FileInfo(Path.Combine(folder, baseFileName + String.Format("({0}){1}", n, fileExtension)));
            }
            return fileInfo.FullName;
        }

        public static String GetOpenFolder()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var seperater = Path.DirectorySeparatorChar;
            // The result sits under local application data; AddinDocument treats any subfolder of
            // it as the open folder, because it compares with StartsWith.
            folder = folder + seperater + "cyravik" + seperater + "Open";
            DirectoryInfo directoryInfo = new DirectoryInfo(folder);
            //Create the folder
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
            return folder;
        }
        public static String GetDVIMPORTFolder()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            char seperater = Path.DirectorySeparatorChar;
            // The result sits under roaming application data; AddinDocument compares it with
            // Equals, so only files directly inside count as inbox files.
            folder = folder + seperater + "cyravik" + seperater + "dvimport";
            DirectoryInfo directoryInfo = new DirectoryInfo(folder);
            //Create the folder
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
            return folder;
        }
    }

}
