/*
 * Builds a path in a folder for a file that does not exist yet, adding a counter to the base name
 * until the name is free; the file itself is not created.
 */
using System;
using System.IO;

namespace cyravik.Workflow.WordBookmarkReplacementAction
{
    public class clsHelper
    {
        public static string GetUniqueFileName(string folder, string fileExtension)
        {
            // The base name is the current time formatted yyyyMMddHHmmss, so calls in the same
            // second differ only through the counter once the first file exists.
            return GetUniqueFileName(folder, DateTime.Now.ToString("yyyyMMddHHmmss"), fileExtension);
        }

        public static string GetUniqueFileName(string folder, string baseFileName, string fileExtension)
        {
            int pass = 0;
            FileInfo fi = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));
            DirectoryInfo di = new DirectoryInfo(folder);

            // Tries base(1), base(2) and so on: if report.json exists, the result is
            // report(1).json.
            while (fi.Exists)
            {
                pass++;
                fi = new FileInfo(Path.Combine(folder, baseFileName + $"({pass}){fileExtension}"));
            }
            return fi.FullName;
        }
    }
}
