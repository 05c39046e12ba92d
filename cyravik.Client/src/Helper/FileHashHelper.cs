using log4net;
using System;
using System.IO;
using System.Security.Cryptography;

namespace cyravik.Client.Helper
{
    /// <summary>
    /// Hashes files for comparison; errors are logged and return null instead of throwing.
    /// </summary>
    public static class FileHashHelper
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Client.Helper.FileHashHelper");
        /// <summary>
        /// Calculates the filehash (SHA 256) of a given file
        /// </summary>
        /// <param name="filePath">Path of the file to calculate hash for</param>
        /// <returns>SHA 256 hash in string representation if successful; null otherwise</returns>
        public static string GenerateFileHash(string filePath)
        {
            string hash = null;
            try
            {
                if (File.Exists(filePath) == true)
                {
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        // FileShare.ReadWrite lets a file that another program has open for
                        // writing still be hashed.
                        using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            var fileHash = sha256.ComputeHash(fileStream);
                            // Gives 64 lowercase hex characters with no separators.
                            hash = BitConverter.ToString(fileHash).Replace("-", string.Empty).ToLowerInvariant();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Could not calculate hash for '{0}'. Details:{1}", filePath, ex);
            }
            return hash;
        }
    }
}
