/*
 * Keeps the list of database connections in a file next to the executing assembly, stored as JSON
 * and encrypted with AES using a salt and key from the application settings. Every read loads and
 * decrypts the whole file again, and every change writes the whole list back, so there is no
 * in-memory cache. Before any PostgreSQL connection string is saved, it goes through
 * FixOldNpgsqlConnectionString, and a changed result is logged and kept. An edit removes the entry
 * by its GUID, adds the new version, and then tells the installed products about it. Maintenance
 * runs the same fix over every stored PostgreSQL connection through the edit path.
 */
using log4net;
using NpgsqlTypes;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Helpers;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Common;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace cyravik.Admin.Logic.DatabaseConnections
{
    public class BusinessDatabaseConnections
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");

        /// <summary>
        /// Read once when the type is first used; ReadDatabaseConnectionSettings and
        /// WriteDatabaseConnectionSettings both use this same salt and key pair.
        /// </summary>
        private static readonly string SettingsSalt = System.Configuration.ConfigurationManager.AppSettings["DatabaseConnectionsSalt"];
        private static readonly string SettingsKey = System.Configuration.ConfigurationManager.AppSettings["DatabaseConnectionsKey"];

        /// <summary>
        /// Reads the complete list. If there are no stored settings an empty list is returned.
        /// </summary>
        /// <returns>The complete connection list</returns>
        public static IList<DatabaseConnection> GetDatabaseConnections()
        {
            // A missing file gives null from the reader, which becomes an empty list here; each
            // call reads the file again, so the list returned is a fresh copy.
            return ReadDatabaseConnectionSettings() ?? new List<DatabaseConnection>();
        }

        /// <summary>
        /// Returns the database connection marked by the default name
        /// </summary>
        /// <returns>The default connection or null if there was no connection with the default name.</returns>
        public static DatabaseConnection GetDefaultDatabaseConnection()
        {
            // Matches the name "Default" in any letter case and returns the first match in stored
            // order.
            return GetDatabaseConnections().FirstOrDefault(x => x.ConnectionName.Equals("Default", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Corrects all PostgreSQL connection strings
        /// Call this method after product upgrade only
        /// </summary>
        public static void MaintainDatabaseConnections()
        {
            // Works on a copy, because each corrected connection is saved through
            // EditDatabaseConnection, which reads and rewrites the file itself.
            List<DatabaseConnection> connections = GetDatabaseConnections().ToList();
            foreach (var connection in connections.Where(dc => dc.ConnectionDatabaseEngine == dvDatabaseEngine.PostgreSQL))
            {
                if (!string.IsNullOrEmpty(connection.ConnectionString))
                {
                    try
                    {
                        var fixedConnectionString = PostGreConnectionStringBuilder.FixOldNpgsqlConnectionString(connection.ConnectionString);
                        // The comparison ignores case, so a fix that only changes letter case is
                        // neither logged nor saved.
                        if (!connection.ConnectionString.Equals(fixedConnectionString, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Unsupported or deprecated parameters inside the connection string are ignored and removed.
                            _log.WarnFormat("Correcting PostgreSQL-Connection {0}. There were some unsupported or deprecated parameters.", connection.ConnectionName);
                            connection.ConnectionString = fixedConnectionString;
                            // Saving through EditDatabaseConnection under a "SYSTEM" session also
                            // updates the installed product licenses for the corrected connection.
                            EditDatabaseConnection(connection, new AdminUserSession()
                            {
                                UserName = "SYSTEM",
                                UiCulture = System.Globalization.CultureInfo.CurrentUICulture
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged and the loop moves on, so one bad string does not
                        // stop the others from being corrected.
                        _log.ErrorFormat("Error while fixing connection string [{0}]. Details:{1}", connection.ConnectionName, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a connection. However, you might want to call <see cref="EditDatabaseConnection"/> in order to update the installed licenses as well.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static DatabaseConnection AddDatabaseConnection(DatabaseConnection connection)
        {
            var settings = GetDatabaseConnections().ToList();

            // Always replaces any GUID the caller set, so the returned connection carries the GUID
            // that was stored.
            connection.ConnectionGuid = Guid.NewGuid();

            if (!string.IsNullOrEmpty(connection.ConnectionString) && connection.ConnectionDatabaseEngine == dvDatabaseEngine.PostgreSQL)
            {
                try
                {
                    var fixedConnectionString = PostGreConnectionStringBuilder.FixOldNpgsqlConnectionString(connection.ConnectionString);
                    if (!connection.ConnectionString.Equals(fixedConnectionString, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Unsupported or deprecated parameters inside the connection string are ignored and removed.
                        _log.WarnFormat("Correcting PostgreSQL-Connection {0}. There were some unsupported or deprecated parameters.", connection.ConnectionName);
                        connection.ConnectionString = fixedConnectionString;
                    }
                }
                catch (Exception ex)
                {
                    // If the fix throws, the original string is kept and the connection is still
                    // added.
                    _log.ErrorFormat("Error while fixing connection string [{0}]. Details:{1}", connection.ConnectionName, ex);
                }
            }
            // Appended without any check on name or duplicates, so a second "Default" entry is
            // possible.
            settings.Add(connection);
            WriteDatabaseConnectionSettings(settings);
            return connection;
        }

        
        /// <summary>
        /// Finds the stored entry by ConnectionGuid, replaces it, and moves it to the end of the
        /// list. If no entry has that GUID, RemoveDatabaseConnection throws and nothing is written
        /// or updated.
        /// </summary>
        public static DatabaseConnection EditDatabaseConnection(DatabaseConnection connection, AdminUserSession session)
        {
            /* CORRECT CONNECTION STRING CHARACTERS */
            if (!string.IsNullOrEmpty(connection.ConnectionString) && connection.ConnectionDatabaseEngine == dvDatabaseEngine.PostgreSQL)
            {
                try
                {
                    var fixedConnectionString = PostGreConnectionStringBuilder.FixOldNpgsqlConnectionString(connection.ConnectionString);
                    if (!connection.ConnectionString.Equals(fixedConnectionString, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Unsupported or deprecated parameters inside the connection string are ignored and removed.
                        _log.WarnFormat("Correcting PostgreSQL-Connection {0}. There were some unsupported or deprecated parameters.", connection.ConnectionName);
                        connection.ConnectionString = fixedConnectionString;
                    }
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("Error while fixing connection string [{0}]. Details:{1}", connection.ConnectionName, ex);
                }
            }
            /* END ---- CORRECT CONNECTION STRING CHARACTERS */

            DatabaseConnection propOld = RemoveDatabaseConnection(connection.ConnectionGuid);
            // Read again after the removal has rewritten the file, so this list no longer holds
            // the old entry; the file is written twice per edit.
            IList<DatabaseConnection> settings = GetDatabaseConnections();
            settings.Add(connection);
            WriteDatabaseConnectionSettings(settings);

            // Update licenses
            new BusinessInstalledProducts(session).UpdateDatabaseConnection(connection.ConnectionGuid);

            return connection;
        }

        /// <summary>
        /// First() throws InvalidOperationException when no entry has the GUID; when several share
        /// it, only the first is removed.
        /// </summary>
        public static DatabaseConnection RemoveDatabaseConnection(Guid connectionGuid)
        {
            IList<DatabaseConnection> settings = GetDatabaseConnections();
            DatabaseConnection propOld = settings.Where(x => x.ConnectionGuid == connectionGuid).First();
            settings.Remove(propOld);
            WriteDatabaseConnectionSettings(settings);
            return propOld;
        }

        /// <summary>
        /// The file name is fixed and sits next to the executing assembly, so every caller in the
        /// process shares one file.
        /// </summary>
        private static FileInfo GetDatabaseConnectionsSettingsFilePath()
        {
            string FileName = "cyravik.Admin.exe.connections";

            var fiBase = new FileInfo(Assembly.GetExecutingAssembly().Location);
            var DcomCommonFileName = Path.Combine(fiBase.DirectoryName, FileName);
            var fi = new FileInfo(DcomCommonFileName);
            return fi;
        }

        /// <summary>
        /// Returns null, not an empty list, when the file does not exist; otherwise it decrypts the
        /// whole text and deserializes the list from it.
        /// </summary>
        private static IList<DatabaseConnection> ReadDatabaseConnectionSettings()
        {
            var fi = GetDatabaseConnectionsSettingsFilePath();
            if (fi.Exists)
            {
                var text = File.ReadAllText(fi.FullName, Encoding.UTF8);
                var json = SymmetricCryptoHelper.Decrypt(text, SettingsSalt, SettingsKey, SymmetricCryptoProvider.SymCryptoService.AES);
                return JsonSerializer.DeserializeFromString<IList<DatabaseConnection>>(json);
            }
            return null;
        }

        /// <summary>
        /// Overwrites the file with the full list given, so a caller passing a partial list
        /// replaces everything stored.
        /// </summary>
        public static void WriteDatabaseConnectionSettings(IList<DatabaseConnection> settings)
        {
            var fi = GetDatabaseConnectionsSettingsFilePath();
            var json = JsonSerializer.SerializeToString<IList<DatabaseConnection>>(settings);
            var encryptedText = SymmetricCryptoHelper.Encrypt(json, SettingsSalt, SettingsKey, SymmetricCryptoProvider.SymCryptoService.AES);
            File.WriteAllText(fi.FullName, encryptedText, Encoding.UTF8);
        }
    }
}
