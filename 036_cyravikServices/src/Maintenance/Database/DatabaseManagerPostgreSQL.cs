using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Index;
using Npgsql;

namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// The database manager for PostgreSQL (Npgsql): connection checks, running the create/update
    /// scripts, creating the database, and pg_dump/pg_restore for backups.
    /// </summary>
    public class DatabaseManagerPostgreSQL : DatabaseManager
    {
        public DatabaseManagerPostgreSQL(string connectionString, bool ignoreIndex = false)
            : base(DatabaseEngine.PostgreSQL_Native, connectionString, ignoreIndex)
        {
        }

        /// <summary>
        /// Same server and credentials as the configured connection, but pointed at the "postgres"
        /// maintenance database, so the server can be reached even when the target database does
        /// not exist yet.
        /// </summary>
        public string GetAdministrativeConnectionString()
        {
            string connectionString = "";
            try
            {
                //
                // take the connectionstring
                //
                NpgsqlConnectionStringBuilder csBuilder = new NpgsqlConnectionStringBuilder(DatabaseInformation.Connectionstring);

                //
                // switch to administrative database
                //
                csBuilder.Database = "postgres"; //go to the administrative database
                connectionString = csBuilder.ConnectionString;
            }
            catch (Exception exec)
            {
                _log.Error("Could not check database due to an error in the connectionsstring.", exec);
                // Rethrowing with "throw exec" resets the stack trace to this line; the logged
                // exception still holds the original one.
                throw exec;
            }

            return connectionString;
        }

        public string GetDatabaseName()
        {
            string databaseName = "";
            try
            {
                //
                // take the connectionstring
                //
                NpgsqlConnectionStringBuilder csBuilder = new NpgsqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
                //
                // take the database
                //
                databaseName = csBuilder.Database;
            }
            catch (Exception exec)
            {
                _log.Error("Could not check database name due to an error in the connectionsstring.", exec);
                throw exec;
            }

            return databaseName;
        }

        /// <summary>
        /// Runs the attempts on a separate thread and blocks until it ends, so the caller always
        /// waits for every retry. Example: attempts 3 and sleep 50 become 3 attempts with 100 ms
        /// between them, about 200 ms of sleeping when all fail.
        /// </summary>
        public bool TestServerConnection(int attempts, int sleepMsBetweenAttempts)
        {
            bool runResult = false;
            Thread testConnectThread = new Thread(() =>
            {
                int attempt = 1;
                NpgsqlConnection cnn;

                // Clamps to at least one attempt and at least 100 ms between attempts; these
                // writes change the captured parameters, not copies.
                if (attempts < 1)
                {
                    attempts = 1;
                }

                if (sleepMsBetweenAttempts < 100)
                {
                    sleepMsBetweenAttempts = 100;
                }

                try
                {
                    // Uses the administrative connection string, so this checks only that the
                    // server is reachable, not the target database.
                    cnn = new NpgsqlConnection(DatabaseInformation.Administrationconnectionstring);
                }
                catch (Exception exconnect)
                {
                    _log.Warn("Fehler im ConnectionString", exconnect);
                    runResult = false;
                    return;
                }

                // Stops at the first successful open; runResult is shared with the calling thread
                // and read after the worker stops.
                while (attempt <= attempts && !runResult)
                {
                    _log.Debug("connection attempt:" + attempt.ToString() + " of " + attempts.ToString());
                    try
                    {
                        _log.Debug("connecting to database [administrative]:" + DatabaseInformation.Name);
                        cnn.Open();
                        cnn.Close();
                        _log.Debug("connection successful");
                        runResult = true;
                    }
                    catch (Exception exec)
                    {
                        if (cnn.State == ConnectionState.Open) cnn.Close();
                        _log.Debug("could not connect to database cyravik" + Environment.NewLine + exec.Message);

                        runResult = false;
                    }

                    // No sleep follows a success; after the last failed attempt there is still one
                    // sleep before the loop ends.
                    if (!runResult)
                    {
                        _log.Debug("next attempt in " + sleepMsBetweenAttempts.ToString() + " milliseconds");
                        attempt++;
                        Thread.Sleep(sleepMsBetweenAttempts);
                    }
                }

                try
                {
                    cnn.Dispose();
                }
                catch (Exception cleanupException)
                {
                    _log.Warn("could not dispose connection", cleanupException);
                }
            });

            testConnectThread.Start();

            // Polls every 100 ms until the worker has stopped; the Unstarted check also ends the
            // wait if the thread never ran.
            while (true)
            {
                if ((testConnectThread.ThreadState & (System.Threading.ThreadState.Unstarted | System.Threading.ThreadState.Stopped)) != 0)
                    break;

                testConnectThread.Join(100);
            }

            return runResult;
        }

        /// <summary>
        /// Connects to the configured database and classifies it: empty (no tables in schema
        /// DWADMIN), a product database (version readable), or neither. For a product database it
        /// also reads brand and language and writes defaults when they are missing or unreadable,
        /// so this check can modify the database.
        /// </summary>
        public bool TestDatabaseConnection(int attempts, int sleepMsBetweenAttempts,
            out bool isCyravikDatabase, out bool isEmptyDatabase, out bool databaseExists,
            out ProductVersion version, out OemBrand brand, out string language)
        {
            string tmpVersion;
            string tmpBrand;
            string tmpLanguage;

            // res starts true and turns false only on a connection string error, a failed attempt
            // or a failed dispose; it does not report whether the database holds the product
            // schema.
            bool res = true;
            bool connected = false;
            ProductVersion _version = new ProductVersion(0, 0, 0, 0);
            bool _isCyravikDatabase = false;
            bool _isEmptyDatabase = false;
            bool _databaseExists = false;
            OemBrand _brand = OemBrand.ALL;
            string _language = null;

            Thread testConnectThread = new Thread(() =>
            {
                int attempt = 1;
                NpgsqlConnection cnn;

                if (attempts < 1)
                {
                    attempts = 1;
                }

                if (sleepMsBetweenAttempts < 100)
                {
                    sleepMsBetweenAttempts = 100;
                }

                try
                {
                    cnn = new NpgsqlConnection(DatabaseInformation.Connectionstring);
                }
                catch (Exception exconnect)
                {
                    _log.Error("Fehler im ConnectionString für \"" + DatabaseInformation.Name + "\"", exconnect);
                    res = false;
                    return;
                }

                // Retries only until one open succeeds; once connected, later errors are not
                // retried.
                while (attempt <= attempts && !connected)
                {
                    _log.Debug("connection attempt:" + attempt.ToString() + " of " + attempts.ToString());
                    try
                    {
                        _log.Debug("connecting to database:" + DatabaseInformation.Name);
                        cnn.Open();
                        connected = true;
                        _databaseExists = true;


                        // Compares catalog and schema in upper case so that the match ignores how
                        // the database and schema names are cased.
                        string sql = "select Count(*) from information_schema.tables where upper( table_catalog ) = @catalog AND UPPER( table_schema ) = 'DWADMIN';";
                        NpgsqlCommand cmd = new NpgsqlCommand(sql, cnn);
                        cmd.Parameters.AddWithValue("catalog", cnn.Database.ToUpper());

                        //
                        // check if it is an empty or a cyravik database
                        //
                        int rowCount = Convert.ToInt32(cmd.ExecuteScalar());
                        if (rowCount == 0)
                        {
                            _log.Debug("Database is empty " + DatabaseInformation.Name);
                            _isEmptyDatabase = true;

                            _version = new ProductVersion(0, 0, 0, 1);
                        }
                        else
                        {
                            sql = "SELECT value FROM dwadmin.configuration" +
                                  " WHERE application='Database'" +
                                  " AND section='Model'" +
                                  " AND key='Version'";

                            cmd = new NpgsqlCommand(sql, cnn);
                            try
                            {
                                //
                                // parsing the version
                                //
                                tmpVersion = (string)cmd.ExecuteScalar();
                                if (tmpVersion.Split('.').Length == 3)
                                {
                                    //approve version string to project transition (and remove on next try)
                                    tmpVersion = tmpVersion + ".0";
                                }
                                _version = new ProductVersion(tmpVersion);

                                // Set only after the version parsed; a null or unparsable value
                                // leaves the database marked neither empty nor a product database,
                                // and brand and language are then skipped.
                                _isCyravikDatabase = true;

                                _log.Debug("Found cyravik database [" + res.ToString() + "]");
                            }
                            catch (Exception exec)
                            {
                                _log.Warn("Database is not empty. Please Check Connectionstring", exec);
                            }

                            //
                            // parsing the brand identifier
                            //
                            if (_isCyravikDatabase)
                            {
                                sql = "SELECT value FROM dwadmin.configuration" +
                                  " WHERE UPPER(application)='DATABASE'" +
                                  " AND UPPER(section)='MODEL'" +
                                  " AND UPPER(key)='BRAND'";

                                cmd = new NpgsqlCommand(sql, cnn);
                                try
                                {
                                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                                    {
                                        #region check for brand
                                        if (reader.HasRows)
                                        {
                                            if (reader.Read())
                                            {
                                                tmpBrand = reader.GetString(0);

                                                try
                                                {
                                                    // A second read only checks for duplicate rows; the
                                                    // first value is kept.
                                                    if (reader.Read())
                                                    {
                                                        _log.WarnFormat("Found more than one brand configuration in database! First occurence will be used.");
                                                    }
                                                    reader.Close();
                                                }
                                                catch (Exception exc)
                                                {
                                                    _log.WarnFormat("Following unknown error raises while checking for brand. Details:{0}", exc);
                                                }

                                                // Brand names parse case-insensitively; an empty or
                                                // unknown value is replaced by the configured brand
                                                // and written back over every matching row.
                                                if (!string.IsNullOrEmpty(tmpBrand) && Enum.TryParse<OemBrand>(tmpBrand, true, out _brand))
                                                {
                                                    _log.DebugFormat("Found brand [{0}] for cyravik database", _brand);
                                                }
                                                else
                                                {
                                                    _log.WarnFormat("Unknown brand [{0}] defined in database configuration.", tmpBrand);
                                                    _brand = DatabaseInformation.OemBrand;
                                                    sql = "UPDATE dwadmin.configuration SET value=@value" +
                                                        " WHERE UPPER(application)='DATABASE'" +
                                                        " AND UPPER(section)='MODEL'" +
                                                        " AND UPPER(key)='BRAND';";
                                                    cmd = new NpgsqlCommand(sql, cnn);
                                                    cmd.Parameters.AddWithValue("value", _brand.ToString());
                                                    try
                                                    {
                                                        cmd.ExecuteNonQuery();
                                                        _log.InfoFormat("Successfully update brand to [{0}]", _brand);
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        _log.Error($"Could not update brand to [{_brand}]", e);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                reader.Close();
                                            }
                                            catch (Exception exc)
                                            {
                                                _log.DebugFormat("Error closing DataReader while checking for brand. Details:{0}", exc);
                                            }

                                            //fallback if no brand is configured in database yet
                                            _brand = DatabaseInformation.OemBrand;
                                            _log.WarnFormat("No brand found in database configuration. Trying to set brand to {0}", _brand);
                                            sql = "INSERT INTO dwadmin.configuration (application, section, key, value, description) VALUES" +
                                                "('Database', 'Model', 'Brand', @value, '[string] OEM Bezeichnung der Datenbankversion')";
                                            cmd = new NpgsqlCommand(sql, cnn);
                                            cmd.Parameters.AddWithValue("value", _brand.ToString());
                                            try
                                            {
                                                cmd.ExecuteNonQuery();
                                                _log.InfoFormat("Successfully set brand to [{0}]", _brand);
                                            }
                                            catch (Exception e)
                                            {
                                                _log.Error($"Could not set brand to [{_brand}]", e);
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                catch (Exception)
                                {
                                    _log.Warn("Error checking for brand in database configuration.");
                                }
                            }

                            //
                            // parsing the language
                            //
                            if (_isCyravikDatabase)
                            {
                                sql = "SELECT value FROM dwadmin.configuration" +
                                  " WHERE UPPER(application)='DATABASE'" +
                                  " AND UPPER(section)='MODEL'" +
                                  " AND UPPER(key)='LANGUAGE'";

                                cmd = new NpgsqlCommand(sql, cnn);
                                try
                                {
                                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                                    {
                                        #region check for language
                                        if (reader.HasRows)
                                        {
                                            if (reader.Read())
                                            {
                                                tmpLanguage = reader.GetString(0);

                                                try
                                                {
                                                    if (reader.Read())
                                                    {
                                                        _log.WarnFormat("Found more than one language configuration in database! First occurence will be used.");
                                                    }
                                                    reader.Close();
                                                }
                                                catch (Exception exc)
                                                {
                                                    _log.WarnFormat("Following unknown error raises while checking for language. Details:{0}", exc);
                                                }

                                                if (!string.IsNullOrEmpty(tmpLanguage))
                                                {
                                                    _language = tmpLanguage;
                                                    _log.DebugFormat("Found language [{0}] for cyravik database", _language);
                                                }
                                                else
                                                {
                                                    // _language is still null at this point, so the log
                                                    // shows an empty value instead of the one read.
                                                    _log.WarnFormat("Unknown [{0}] or no language defined in database configuration.", _language);
                                                    _language = DEFAULT_DATABASE_LANGUAGE;
                                                    sql = "UPDATE dwadmin.configuration SET value=@value" +
                                                        " WHERE UPPER(application)='DATABASE'" +
                                                        " AND UPPER(section)='MODEL'" +
                                                        " AND UPPER(key)='LANGUAGE';";
                                                    cmd = new NpgsqlCommand(sql, cnn);
                                                    // Guards against a null default, which would
                                                    // otherwise be sent as a null parameter value.
                                                    cmd.Parameters.AddWithValue("value", (object)_language ?? string.Empty);
                                                    try
                                                    {
                                                        cmd.ExecuteNonQuery();
                                                        _log.InfoFormat("Successfully update language to [{0}]", _language);
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        _log.Error($"Could not update language to [{_language}]", e);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                reader.Close();
                                            }
                                            catch (Exception exc)
                                            {
                                                _log.DebugFormat("Error closing DataReader while checking for language. Details:{0}", exc);
                                            }

                                            //fallback if no language is configured in database yet
                                            _language = DEFAULT_DATABASE_LANGUAGE;
                                            _log.WarnFormat("No Language found in database configuration. Trying to set language to {0}", _language);
                                            sql = "INSERT INTO dwadmin.configuration (application, section, key, value, description) VALUES" +
                                                "('Database', 'Model', 'Language', @value, '[string] Sprache in der die Datenbank initialisiert wurde')";
                                            cmd = new NpgsqlCommand(sql, cnn);
                                            cmd.Parameters.AddWithValue("value", (object)_language ?? string.Empty);
                                            try
                                            {
                                                cmd.ExecuteNonQuery();
                                                _log.InfoFormat("Successfully set language to [{0}]", _language);
                                            }
                                            catch (Exception e)
                                            {
                                                _log.Error($"Could not set language to [{_language}]", e);
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                catch (Exception)
                                {
                                    _log.Warn("Error checking for language in database configuration.");
                                }
                            }
                        }

                        cnn.Close();
                        _log.Debug("Closing Connection");
                    }
                    catch (Exception exec)
                    {
                        // Any failure after the open lands here, including SQL errors, and marks
                        // the whole check as failed; connected may already be true, so no retry
                        // follows.
                        if (cnn.State == ConnectionState.Open) cnn.Close();
                        _log.Warn("could not connect to database cyravik" + Environment.NewLine + exec.Message);

                        res = false;
                    }

                    if (!connected)
                    {
                        _log.Debug("next attempt in " + sleepMsBetweenAttempts.ToString() + " milliseconds");
                        attempt++;
                        Thread.Sleep(sleepMsBetweenAttempts);
                    }
                }

                try
                {
                    cnn.Dispose();
                }
                catch (Exception cleanupException)
                {
                    _log.Warn("could not dispose connection", cleanupException);
                    res = false;
                }
            });

            testConnectThread.Start();

            while (true)
            {
                if ((testConnectThread.ThreadState & (System.Threading.ThreadState.Unstarted | System.Threading.ThreadState.Stopped)) != 0)
                    break;

                testConnectThread.Join(100);
            }

            // Outputs are copied only after the worker has ended, because out parameters cannot be
            // captured by the lambda.
            isCyravikDatabase = _isCyravikDatabase;
            isEmptyDatabase = _isEmptyDatabase;
            databaseExists = _databaseExists;
            version = _version;
            brand = _brand;
            language = _language;

            return res;
        }

        /// <summary>
        /// PostgreSQL keeps no full-text index of an older product version to transfer.
        /// </summary>
        public List<OldIndex> GetIndexInformation()
        {
            return new List<OldIndex>();
        }

        /// <summary>
        /// Runs one script on a new connection, using the administrative connection string when the
        /// entry asks for it. It returns true when errors occurred. The exception is thrown again
        /// only when raiseExceptions is set and the execute step failed.
        /// </summary>
        public bool ExecuteScriptEntry(DatabaseScriptEntry s, string apiGuid = null, string password = null, bool raiseExceptions = false)
        {
            bool hasErrors = false;
            Exception storedException = null;
            NpgsqlConnection caller;
            try
            {
                caller = new NpgsqlConnection(s.NeedsAdministrativeConnection
                    ? DatabaseInformation.Administrationconnectionstring
                    : DatabaseInformation.Connectionstring);
            }
            catch (Exception ex)
            {
                _log.Error(@"ExecuteScriptEntry PostgreSQL| " + s.Version + ":" + s.Position + "[" + s.Brand + "|" + s.Culture + "] | OPEN | " + s.Name, ex);
                return true;
            }

            try
            {
                caller.Open();
                using (var callerCmd = new NpgsqlCommand(ParseSqlCommand(s.Script, apiGuid, password), caller))
                {
                    //infinite timeout for long running queries (index rebuild)
                    callerCmd.CommandTimeout = 0;
                    callerCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _log.Error(@"ExecuteScriptEntry PostgreSQL| " + s.Version + ":" + s.Position + "[" + s.Brand + "|" + s.Culture + "] | EXECUTE | " + s.Name, ex);
                storedException = ex;
                hasErrors = true;
            }
            finally
            {
                if (caller.State == ConnectionState.Open)
                {
                    caller.Close();
                }
                caller.Dispose();
            }

            if (raiseExceptions && hasErrors && storedException != null)
            {
                throw storedException;
            }
            return hasErrors;
        }

        /// <summary>
        /// Drops the configured database when it exists and creates it anew, empty, owned by the
        /// configured user; the other sessions on it are ended first. False when this fails.
        /// </summary>
        public new bool CreateOrReplaceDatabase()
        {
            var builder = new NpgsqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
            string databaseName = builder.Database;
            string quotedName = "\"" + databaseName.Replace("\"", "\"\"") + "\"";
            try
            {
                using (var cnn = new NpgsqlConnection(DatabaseInformation.Administrationconnectionstring))
                {
                    cnn.Open();
                    using (var cmd = new NpgsqlCommand("SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE datname = @name AND pid <> pg_backend_pid();", cnn))
                    {
                        cmd.Parameters.AddWithValue("name", databaseName);
                        cmd.ExecuteNonQuery();
                    }
                    using (var cmd = new NpgsqlCommand("DROP DATABASE IF EXISTS " + quotedName + ";", cnn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    string owner = string.IsNullOrEmpty(builder.Username) ? string.Empty : " OWNER \"" + builder.Username.Replace("\"", "\"\"") + "\"";
                    using (var cmd = new NpgsqlCommand("CREATE DATABASE " + quotedName + owner + " ENCODING 'UTF8';", cnn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                NpgsqlConnection.ClearAllPools();
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Could not create database " + databaseName, ex);
                return false;
            }
        }

        /// <summary>
        /// Prepares pg_dump (custom format) for the configured database, without starting it. The
        /// password goes to the tool through PGPASSWORD.
        /// </summary>
        public Process InitializeBackupProcess(string binaryPath, string backupFilename, string backupTempFolder)
        {
            var builder = new NpgsqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
            var startInfo = CreateToolStartInfo(binaryPath, "pg_dump", builder);
            startInfo.Arguments = string.Format("--format=custom --no-password --host={0} --port={1} --username={2} --file={3} {4}",
                QuoteArgument(builder.Host), builder.Port, QuoteArgument(builder.Username), QuoteArgument(backupFilename), QuoteArgument(builder.Database));
            return new Process { StartInfo = startInfo };
        }

        /// <summary>
        /// Prepares pg_restore of a pg_dump file into the configured database, without starting it.
        /// </summary>
        public Process InitializeRestoreProcess(string binaryPath, string backupFilename, string backupTempFolder)
        {
            var builder = new NpgsqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
            var startInfo = CreateToolStartInfo(binaryPath, "pg_restore", builder);
            startInfo.Arguments = string.Format("--no-owner --no-password --host={0} --port={1} --username={2} --dbname={3} {4}",
                QuoteArgument(builder.Host), builder.Port, QuoteArgument(builder.Username), QuoteArgument(builder.Database), QuoteArgument(backupFilename));
            return new Process { StartInfo = startInfo };
        }

        /// <summary>
        /// True when pg_dump and pg_restore are found in binaryPath (or on PATH when it is empty).
        /// </summary>
        public bool CheckDatabaseTools(string binaryPath)
        {
            return File.Exists(GetToolPath(binaryPath, "pg_dump")) && File.Exists(GetToolPath(binaryPath, "pg_restore"));
        }

        private static string GetToolPath(string binaryPath, string tool)
        {
            string fileName = PlatformHelper.IsLinux ? tool : tool + ".exe";
            if (string.IsNullOrEmpty(binaryPath))
            {
                return clsHelper.GetFullPath(fileName) ?? fileName;
            }
            return Path.Combine(binaryPath, fileName);
        }

        private static ProcessStartInfo CreateToolStartInfo(string binaryPath, string tool, NpgsqlConnectionStringBuilder builder)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = GetToolPath(binaryPath, tool),
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
            };
            if (!string.IsNullOrEmpty(binaryPath) && Directory.Exists(binaryPath))
            {
                startInfo.WorkingDirectory = binaryPath;
            }
            if (!string.IsNullOrEmpty(builder.Password))
            {
                startInfo.EnvironmentVariables["PGPASSWORD"] = builder.Password;
            }
            return startInfo;
        }

        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "\"\"";
            }
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
