// The connection checks of the PostgreSQL database manager, shared by the admin service (039, built
// with CYRAVIK_ADMIN) and the server (036, which links this file): both managers keep the same
// DatabaseInformation, log and OemBrand members.
using System;
using System.Data;
using System.Threading;
using Npgsql;
#if CYRAVIK_ADMIN
using ProductVersion = cyravik.Contract.Common.ProductVersion;

namespace cyravik.Admin.Logic.Database
#else
using cyravik.Contract.Common;

namespace cyravik.Services.Maintenance.Database
#endif
{
    public partial class DatabaseManagerPostgreSQL
    {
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
                if ((testConnectThread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped)) != 0)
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

            // res starts true and turns false only on a connection string error, a failed last
            // attempt or a failed dispose; it does not report whether the database holds the
            // product schema.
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
                        res = true;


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
                if ((testConnectThread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped)) != 0)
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
    }
}
