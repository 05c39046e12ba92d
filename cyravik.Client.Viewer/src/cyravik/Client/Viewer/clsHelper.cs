using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;

namespace cyravik.Client.Viewer
{
    /// <summary>
    /// short helper class
    /// </summary>
    public class clsHelper
    {
        /// <summary>
        /// basic helper class
        /// </summary>
        public clsHelper()
        {
        }


        #region resources

        /// <summary>
        /// returns the specified string from this assembly resource file
        /// </summary>
        /// <param name="strItem">the name of the desired string</param>
        /// <returns>the name of the desired string (if there is an execption or there is nothing found in resource file) or the string from resourcefile over given name</returns>
        public string RS(string strItem)
        {

            // Strings are read from the assembly that called RS, so that assembly must embed the
            // resStrings resource. A missing resource, a missing entry or any lookup failure
            // returns the key itself, so a missing translation shows the key instead of failing.
            try
            {
                //get calling assembly for resource access
                Assembly CurrentAssembly = Assembly.GetCallingAssembly();

                //create resource filename/path
                ResourceManager StringResource = new ResourceManager("cyravik.Client.Viewer.Resources.resStrings", CurrentAssembly);

                //get the current culture
                CultureInfo CurrentCulture = Thread.CurrentThread.CurrentUICulture;

                //get the string from a the resource file
                string strCurrentString = StringResource.GetString(strItem, CurrentCulture);

                // An empty resource value counts as missing and also falls back to the key.
                if (!string.IsNullOrEmpty(strCurrentString))
                    return strCurrentString;
                else
                    return strItem;
            }
            catch
            {
                return strItem;
            }
        }


        /// <summary>
        /// returns the image from the resource specified by the parameter.
        /// </summary>
        /// <param name="strItem">the name/identifier of the image.</param>
        /// <returns>an image.</returns>
        public Image RI(string strItem)
        {
            // Returns null when the entry is missing, is not an Image, or the lookup fails, so
            // callers must check for null.
            try
            {
                // Get calling assembly for resource access.
                Assembly CurrentAssembly = Assembly.GetCallingAssembly();

                // Create resource image filename/path.
                ResourceManager StringResource = new ResourceManager("cyravik.Client.Viewer.Resources.resImages", CurrentAssembly);

                // Get the image from the resource.
                Image resourceImage = (Image) StringResource.GetObject(strItem);

                if (resourceImage != null)
                    return resourceImage;

                return null;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Creates a unique filename based on the current date/time with a  
        /// custom fileExtension and checks for existing files.
        /// </summary>
        /// <param name="folder">The folder for the new filename.</param>
        /// <param name="fileExtension">Sets the file-extension(eg. ".jpg")</param>
        /// <returns>A unique Filename based on the DAte/Time in the form of "YYYYMMddhhmmss".Includes the whole path.</returns>
        internal string GetUniqueFileName(string folder, string fileExtension)
        {
            // The timestamp has 14 digits. Two calls within the same second get the same base
            // name, and the numbered suffix below keeps them apart.
            return GetUniqueFileName(folder, DateTime.Now.ToString("yyyyMMddhhmmss"), fileExtension);
        }

        /// <summary>
        /// Creates a unique number based on the current count of a specified
        /// pre-filename and the custom fileExtension and checks for
        /// existing files.
        /// </summary>
        /// <param name="folder">The folder for the new filename.</param>
        /// <param name="baseFileName">Sets a pre-Filename to which a number will be added iteratively.</param>
        /// <param name="fileExtension">Sets the file-extension(eg. ".jpg")</param>
        /// <returns>A unique Filename consisting of a base-filename with a 
        /// unique number added. Includes the whole path.</returns>
        internal string GetUniqueFileName(string folder, string baseFileName, string fileExtension)
        {
            // Builds names like "report.jpg", then "report(1).jpg", "report(2).jpg", taking the
            // first one that does not exist.
            int intCount = 0;
            FileInfo TestFile = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));
            DirectoryInfo SearchDirectory = new DirectoryInfo(folder);

            while (TestFile.Exists)
            {
                // try next number
                intCount++;
                TestFile = new FileInfo(Path.Combine(folder, baseFileName + string.Format("({0}){1}", intCount, fileExtension)));
            }

            return TestFile.FullName;
        }

        /// <summary>
        /// Returns the temp sub-folder of LocalApplicationData, creating it if needed.
        /// </summary>
        public string GetTempFolder()
        {
            // This gives a per-user path of LocalApplicationData\cyravik\temp.
            string strTempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cyravik");
            strTempFolder = Path.Combine(strTempFolder, "temp");

            DirectoryInfo diPreviewFolder = new DirectoryInfo(strTempFolder);
            // Create also makes the missing parent "cyravik" folder, so one call covers both
            // levels.
            if (!diPreviewFolder.Exists)
            {
                diPreviewFolder.Create();
            }

            return strTempFolder;
        }




    }
}
