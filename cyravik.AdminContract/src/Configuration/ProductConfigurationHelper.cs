/*
 * Reads and writes the product configuration as JSON in a file named after the entry assembly's
 * location plus ".dvsettings". Writing can encrypt the JSON through SymmetricCryptoHelper. Reading
 * first tries to decrypt and falls back to the raw text, so both encrypted and plain files load.
 * The overloads without a path resolve that default path and delegate to the overloads that take
 * one.
 */
using System;
using System.Reflection;
using System.IO;
using System.Text;
using cyravik.AdminContract.Dto;
using ServiceStack.Text;

namespace cyravik.AdminContract.Configuration
{
    public class ProductConfigurationHelper
    {
        /// <summary>
        /// Returns the file's last write time. It returns the current local time when the file is
        /// missing or any step throws, so callers always get a value.
        /// </summary>
        public static DateTime GetProductConfigurationLastModifed()
        {
            try
            {
                string file = GetConfigurationFilePath();
                if (System.IO.File.Exists(file))
                {
                    return System.IO.File.GetLastWriteTime(file);
                }
                else
                {
                    return DateTime.Now;
                }
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }
        public static dtoProductConfiguration ReadProductConfiguration()
        {
            string file = GetConfigurationFilePath();
            return ReadProductConfiguration(file);
        }

        /// <summary>
        /// Returns null when the file does not exist. If decryption throws, the text is treated as
        /// plain JSON and deserialized as is.
        /// </summary>
        public static dtoProductConfiguration ReadProductConfiguration(string configurationFile)
        {
            FileInfo fi = new FileInfo(configurationFile);
            if (fi.Exists)
            {
                string readValue;
                string readEncoded = File.ReadAllText(fi.FullName, Encoding.UTF8);
                try
                {
                    readValue = SymmetricCryptoHelper.Decrypt(readEncoded);
                }
                catch 
                {
                    readValue = readEncoded;
                }
                return JsonSerializer.DeserializeFromString<dtoProductConfiguration>(readValue);
            }
            return null;
        }

        public static void WriteProductConfiguration(dtoProductConfiguration config, bool encode)
        {
            string file = GetConfigurationFilePath();
            WriteProductConfiguration(file, config, encode);
        }

        public static void WriteProductConfiguration(string configurationFile, dtoProductConfiguration config, bool encode)
        {
            // Serializes with ServiceStack.Text first, then encrypts only when encode is true.
            // File.WriteAllText writes UTF-8 and replaces any existing file.
            string writeValue = JsonSerializer.SerializeToString(config);
            if (encode)
            {
                writeValue = SymmetricCryptoHelper.Encrypt(writeValue);
            }
            File.WriteAllText(configurationFile, writeValue, Encoding.UTF8);
        }
        private static string GetConfigurationFilePath()
        {
            // An entry assembly at C:\app\svc.exe, for example, gives C:\app\svc.exe.dvsettings.
            return Assembly.GetEntryAssembly().Location + ".dvsettings";
        }
    }
}
