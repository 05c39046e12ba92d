/*
 * Implements the SQL Server side of DatabaseManager. It builds a connection string from a
 * DatabaseSource, then derives from that string the database name and an administrative string
 * that points at master, and runs the two connection tests. Both tests do their work on a worker
 * thread and return only after it has stopped, copying out results captured by the closure.
 * TestServerConnection just opens and closes the administrative connection with retries.
 * TestDatabaseConnection opens the target database and tells empty, cyravik and other databases
 * apart; for a cyravik database it reads version, brand and language from dwadmin.configuration,
 * inserting or updating brand and language rows that are missing or empty.
 */
using ProductVersion = cyravik.Contract.Common.ProductVersion;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.AdminContract.Common;

namespace cyravik.Admin.Logic.Database
{
    public class DatabaseManagerMSSQL : DatabaseManager
    {
        /// <summary>
        /// The base constructor receives the built string and right away calls GetDatabaseName and
        /// GetAdministrativeConnectionString on this instance.
        /// </summary>
        public DatabaseManagerMSSQL(DatabaseSource source) : base(dvDatabaseEngine.MSSQL, GetConnectionStringFromSource(source)) { }

        public static string GetConnectionStringFromSource(DatabaseSource source)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            // Example: Host " sqlhost " with Port 1433 gives the data source "sqlhost,1433", and
            // an empty Host with Port 0 gives "(local)". SQL Server takes the port after a comma.
            string datasource = "(local)";
            if (!string.IsNullOrWhiteSpace(source.Host))
            {
                datasource = source.Host.Trim();
            }
            if (source.Port != 0)
            {
                datasource = datasource + "," + source.Port.ToString();
            }
            sb.DataSource = datasource;
            // Without a database name no InitialCatalog is set, so GetDatabaseName later returns
            // an empty string.
            if (!string.IsNullOrWhiteSpace(source.Database))
            {
                sb.InitialCatalog = source.Database;
            }
            // Only Credential puts user and password into the string. Every other authentication
            // value uses integrated security and ignores Username and Password, so the login runs
            // as the identity of the current process.
            if (source.Authentication == dvDatabaseAuthentication.Credential)
            {
                sb.UserID = source.Username;
                sb.Password = source.Password;
            }
            else
            {
                sb.IntegratedSecurity = true;
            }
            return sb.ConnectionString;
        }

        /// <summary>
        /// Takes a ready-made connection string, for callers that have no DatabaseSource.
        /// </summary>
        public DatabaseManagerMSSQL(string connectionString) : base(dvDatabaseEngine.MSSQL, connectionString)
        { }

        public string GetAdministrativeConnectionString()
        {
            string constring = "";
            try
            {
                // Keeps server, port and credentials from the target string and swaps only the
                // catalog to master, so the server can be reached even when the target database
                // does not exist. A malformed string makes the builder throw, which is logged and
                // rethrown.
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
                sb.InitialCatalog = "master";
                constring = sb.ConnectionString;
            }
            catch (Exception ex)
            {
                _log.Error("Could not check database due to an error in the connectionsstring.", ex);
                throw ex;
            }
            return constring;
        }

        public string GetDatabaseName()
        {
            string db = "";
            try
            {
                // InitialCatalog is empty when the string names no database. Parse errors are
                // logged and rethrown, and the base constructor then replaces them with its own
                // generic exception.
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
                db = sb.InitialCatalog;
            }
            catch (Exception ex)
            {
                _log.Error("Could not check database name due to an error in the connectionsstring.", ex);
                throw ex;
            }
            return db;
        }

        /// <summary>
        /// Tries to open the administrative connection up to attempts times and returns true at the
        /// first success. Example: attempts 3 and a 1000 ms pause against a server that is down
        /// give three failed opens, each followed by a 1000 ms sleep, and a result of false.
        /// </summary>
        public bool TestServerConnection(int attempts, int sleepMsBetweenAttempts)
        {
            bool result = false;
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                SqlConnection connection;
                int currentAttempt = 1;

                // Both limits are clamped inside the worker: fewer than one attempt becomes one,
                // and pauses below 100 ms become 100 ms, so a call with (0, 0) still tries once.
                if (attempts < 1) attempts = 1;
                if (sleepMsBetweenAttempts < 100) sleepMsBetweenAttempts = 100;

                try
                {
                    connection = new SqlConnection(DatabaseInformation.Administrationconnectionstring);
                }
                catch (Exception ex)
                {
                    _log.Warn("Fehler im ConnectionString", ex);
                    result = false;
                    return;
                }

                while (currentAttempt <= attempts && !result)
                {
                    _log.Debug("connection attempt:" + currentAttempt.ToString() + " of " + attempts.ToString() );

                    try
                    {
                        _log.Debug("connecting to database [administrative]:" + DatabaseInformation.Name);
                        connection.Open();
                        connection.Close();
                        _log.Debug("connection successful");
                        result = true;
                    }
                    catch (Exception oEx)
                    {
                        if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                        _log.Debug("could not connect to database cyravik" + Environment.NewLine + oEx.Message);
                        result = false;
                    }

                    // The sleep follows every failure, including the last, before the loop
                    // condition ends the retries.
                    if (!result)
                    {
                        _log.Debug("next attempt in " + sleepMsBetweenAttempts.ToString() + " milliseconds");
                        currentAttempt++;
                        System.Threading.Thread.Sleep(sleepMsBetweenAttempts);
                    }
                }
                try
                {
                    connection.Dispose();
                }
                catch (Exception ex)
                {
                    _log.Warn("could not dispose connection", ex);
                }
            });
            thread.Start();
            // Polls Join every 100 ms until the worker is stopped. The worker writes result
            // through the closure, and it is read only after that.
            while ((thread.ThreadState & (System.Threading.ThreadState.Unstarted | System.Threading.ThreadState.Stopped)) == 0)
            {
                thread.Join(100);
            }

            return result;
        }

        /// <summary>
        /// Connects to the target database and collects its state in the out values. It can write a
        /// missing or unreadable brand or language back into dwadmin.configuration. The return
        /// value is false on an error of the last attempt or a dispose error.
        /// </summary>
        public bool TestDatabaseConnection(int attempts, int sleepMsBetweenAttempts, out bool isCyravikDatabase, out bool isEmptyDatabase, out bool databaseExists, out ProductVersion version, out OemBrand brand, out string language)
        {
            string tmpVersion;
            // res starts true and only an exception sets it to false. A database that is reachable
            // but not a cyravik database still returns true.
            bool res = true;
            // connected ends the retry loop once Open has succeeded, even if later queries fail;
            // res is the value the caller receives.
            bool connected = false;
            string tmpBrand = null;
            string tmpLanguage = null;
            // These locals stand in for the out parameters, which a lambda cannot capture, and are
            // copied out once the worker stops.
            ProductVersion _version = new ProductVersion(0, 0, 0, 0);
            bool _isCyravikDatabase = false;
            bool _isEmptyDatabase = false;
            bool _databaseExists = false;
            OemBrand _brand = OemBrand.ALL;
            string _language = null;

            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                SqlConnection connection;
                int currentAttempt = 1;

                if (attempts < 1) attempts = 1;
                if (sleepMsBetweenAttempts < 100) sleepMsBetweenAttempts = 100;

                try
                {
                    // If SqlConnection rejects the string, the worker ends at once with res false
                    // and every out value left at the default above.
                    connection = new SqlConnection(DatabaseInformation.Connectionstring);
                }
                catch (Exception ex)
                {
                    _log.Error("Fehler im ConnectionString \"" + DatabaseInformation.Name + "\"", ex);
                    res = false;
                    return;
                }
                while (currentAttempt <= attempts && !connected)
                {
                    _log.Debug("connection attempt:" + currentAttempt.ToString() + " of " + attempts.ToString());

                    try
                    {
                        _log.Debug("connecting to database:" + DatabaseInformation.Name);
                        // A successful Open alone marks the database as existing and resets res,
                        // so a failed earlier attempt does not make a later success return false.
                        connection.Open(); connected = true; _databaseExists = true; res = true;

                        // Counts user tables (type 'U' in sysobjects); with zero tables the
                        // database counts as empty, whatever other objects it holds.
                        SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM [sysobjects] WHERE [type] = 'U'", connection);
                        if ((int)command.ExecuteScalar() == 0)
                        {
                            // DB Empty 
                            _log.Debug("Database is empty" + DatabaseInformation.Name);
                            _isEmptyDatabase = true;
                            _version = new ProductVersion(0,0,0,1);  //Empty is higher than none
                        }
                        else
                        {
                            // DB Not Empty --> Check cyravik Version
                            command = new SqlCommand("SELECT [value] FROM dwadmin.configuration WHERE [application]='Database' AND [section]='Model' AND [key]='Version'", connection);
                            // A missing configuration table or row makes the cast or Split throw.
                            // That leaves _isCyravikDatabase false, so a non-cyravik database is
                            // told apart this way.
                            try
                            {
                                tmpVersion = (string)command.ExecuteScalar();
                                if (tmpVersion.Split('.').Length == 3)
                                {
                                    // Add Patch Level
                                    tmpVersion = tmpVersion + ".0";
                                }
                                _version = new ProductVersion(tmpVersion);
                                _isCyravikDatabase = true;
                                _log.Debug("Found cyravik database [" + res.ToString() + "]");
                            }
                            catch (Exception ex1)
                            {
                                _log.Warn("Database is not empty. Please Check Connectionstring", ex1);
                            }

                            // Check DatabaseBrand
                            if (_isCyravikDatabase)
                            {
                                command = new SqlCommand("SELECT [value] FROM dwadmin.configuration WHERE [application]='Database' AND [section]='Model' AND [key]='Brand'", connection);
                                try
                                {
                                    using (var reader = command.ExecuteReader())
                                    {
                                        // Check is the reader has any rows at all before starting to read.
                                        if (reader.HasRows)
                                        {
                                             // Read advances to the next row.
                                            if (reader.Read())
                                            {
                                                // Only the first row is used. GetString throws on a
                                                // NULL value; the outer catch turns that into a
                                                // warning and leaves the brand at its initial value.
                                                tmpBrand = reader.GetString(0);
                                                // Try reading next row. May throw exception?
                                                try
                                                {
                                                    if (reader.Read())
                                                    {
                                                        _log.WarnFormat("Found more than one brand configuration in database! First occurence will be used.");
                                                    }
                                                    // The reader is closed before any UPDATE or INSERT
                                                    // on the same connection, because a SqlConnection
                                                    // allows only one open DataReader unless multiple
                                                    // active result sets are enabled.
                                                    reader.Close();
                                                }
                                                catch (Exception ex1)
                                                {
                                                    _log.WarnFormat("Following unknown error raises while checking for brand. Details:{0}", ex1);
                                                }
                                                // Parsing ignores case, so "all" and "ALL" match the
                                                // same member. An empty or unparseable value is
                                                // replaced by DatabaseInformation.OemBrand, which is
                                                // both returned and written back.
                                                if (!string.IsNullOrEmpty(tmpBrand) && Enum.TryParse<OemBrand>(tmpBrand, true, out _brand))
                                                {
                                                    _log.DebugFormat("Found brand [{0}] for cyravik database", _brand);
                                                }
                                                else
                                                {
                                                    _log.WarnFormat("Unknown brand [{0}] defined in database configuration.", tmpBrand);
                                                    _brand = DatabaseInformation.OemBrand; //Switch to current brand
                                                    // The UPDATE compares the upper-cased application,
                                                    // section and key, so it matches regardless of
                                                    // casing and sets every matching row, duplicates
                                                    // included.
                                                    command = new SqlCommand(string.Format("UPDATE dwadmin.configuration SET [value]='{0}' WHERE UPPER([application])='DATABASE' AND UPPER([section])='MODEL' AND UPPER([key])='BRAND';", _brand), connection);
                                                    try
                                                    {
                                                        command.ExecuteNonQuery();
                                                        _log.InfoFormat("Successfully update brand to [{0}]", _brand);
                                                    }
                                                    catch (Exception ex1)
                                                    {
                                                        _log.Error(string.Format("Could not update brand to [{0}]", _brand), ex1);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With no brand row at all, a new row is inserted with
                                            // the brand held in DatabaseInformation; that brand is
                                            // returned even if the INSERT fails.
                                            try
                                            {
                                                reader.Close();
                                            }
                                            catch (Exception ex1)
                                            {
                                                _log.DebugFormat("Error closing DataReader while checking for brand. Details:{0}", ex1);
                                            }
                                            _brand = DatabaseInformation.OemBrand;  //Switch to current brand
                                            _log.WarnFormat("No brand found in database configuration. Trying to set brand to {0}", _brand);
                                            command = new SqlCommand(string.Format("INSERT INTO dwadmin.[configuration] ([application], [section], [key], [value], [description]) VALUES('Database', 'Model', 'Brand', '{0}', '[string] OEM Bezeichnung der Datenbankversion')", _brand), connection);
                                            try
                                            {
                                                command.ExecuteNonQuery();
                                                _log.InfoFormat("Successfully set brand to [{0}]", _brand);
                                            }
                                            catch (Exception ex1)
                                            {
                                                _log.Error(string.Format("Could not set brand to [{0}]", _brand), ex1);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    _log.Warn("Error checking for brand in database configuration.");
                                }
                            }

                            // Check DatabaseLanguage
                            if (_isCyravikDatabase)
                            {
                                // Same pattern as the brand check: only the first row is read, and
                                // the reader is closed before any write.
                                command = new SqlCommand("SELECT [value] FROM dwadmin.configuration WHERE [application]='Database' AND [section]='Model' AND [key]='Language'", connection);
                                try
                                {
                                    using (var reader = command.ExecuteReader())
                                    {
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
                                                catch (Exception ex1)
                                                {
                                                    _log.WarnFormat("Following unknown error raises while checking for database language. Details:{0}", ex1);
                                                }
                                                // A non-empty value is taken as it is, without
                                                // checking it against known languages.
                                                if (!string.IsNullOrEmpty(tmpLanguage))
                                                {
                                                    _language = tmpLanguage;
                                                    _log.DebugFormat("Found language [{0}] for cyravik database", _language);
                                                }
                                                else
                                                {
                                                    _log.WarnFormat("Unknown [{0}] or no language defined in database configuration.", tmpLanguage);
                                                    // An empty value is overwritten with
                                                    // DEFAULT_DATABASE_LANGUAGE ("de"). _language
                                                    // becomes "de" only if the UPDATE succeeds;
                                                    // otherwise it stays null.
                                                    command = new SqlCommand(string.Format("UPDATE dwadmin.configuration SET [value]='{0}' WHERE UPPER([application])='DATABASE' AND UPPER([section])='MODEL' AND UPPER([key])='LANGUAGE';", DEFAULT_DATABASE_LANGUAGE), connection);
                                                    try
                                                    {
                                                        command.ExecuteNonQuery();
                                                        _language = DEFAULT_DATABASE_LANGUAGE;
                                                        _log.InfoFormat("Successfully language brand to [{0}]", _language);
                                                    }
                                                    catch (Exception ex1)
                                                    {
                                                        _log.Error(string.Format("Could not language brand to [{0}]", _language), ex1);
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
                                            catch (Exception ex1)
                                            {
                                                _log.DebugFormat("Error closing DataReader while checking for language. Details:{0}", ex1);
                                            }
                                            _log.WarnFormat("No language found in database configuration. Trying to set brand to {0}", DEFAULT_DATABASE_LANGUAGE);
                                            // With no language row, one is inserted with "de"; as
                                            // with the UPDATE, _language is set only after the
                                            // INSERT succeeds.
                                            command = new SqlCommand(string.Format("INSERT INTO dwadmin.[configuration] ([application], [section], [key], [value], [description]) VALUES('Database', 'Model', 'Language', '{0}', '[string] Sprache in der die Datenbank initialisiert wurde')", DEFAULT_DATABASE_LANGUAGE), connection);
                                            try
                                            {
                                                command.ExecuteNonQuery();
                                                _language = DEFAULT_DATABASE_LANGUAGE;
                                                _log.InfoFormat("Successfully set language to [{0}]", _language);
                                            }
                                            catch (Exception ex1)
                                            {
                                                _log.Error(string.Format("Could not set language to [{0}]", _language), ex1);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    _log.Warn("Error checking for language in database configuration.");
                                }
                            }
                        }
                        // Reached whether or not the database was cyravik. Errors inside the
                        // version, brand and language checks were already caught and do not reach
                        // the catch below.
                        connection.Close();
                        _log.Debug("Closing Connection");
                    }
                    catch (Exception oEx)
                    {
                        // Any failure not caught inside, whether at Open or at the table count,
                        // sets res false. If Open had already succeeded, connected stays true, so
                        // there is no retry and databaseExists stays true.
                        if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                        _log.Warn("could not connect to database cyravik" + Environment.NewLine + oEx.Message);
                        res = false;
                    }

                    // Only a failed Open, with connected still false, sleeps and retries; with
                    // attempts 1 the loop ends after that single sleep.
                    if (!connected)
                    {
                        _log.Debug("next attempt in " + sleepMsBetweenAttempts.ToString() + " milliseconds");
                        currentAttempt++;
                        System.Threading.Thread.Sleep(sleepMsBetweenAttempts);
                    }
                }
                try
                {
                    connection.Dispose();
                }
                catch (Exception ex)
                {
                    _log.Warn("could not dispose connection", ex);
                    // This turns the result false even after an otherwise complete, successful
                    // check.
                    res = false;
                }
            });
            thread.Start();
            while ((thread.ThreadState & (System.Threading.ThreadState.Unstarted | System.Threading.ThreadState.Stopped)) == 0)
            {
                thread.Join(100);
            }

            // Copied only after the worker has stopped, so the caller never sees half-filled
            // values.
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
