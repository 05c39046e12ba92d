/*
 * Picks and drives an engine-specific database manager for MSSQL or PostgreSQL, and builds
 * connection data from a DatabaseSource. The static helpers dispatch on DatabaseEngine and throw
 * for any other engine. The engine/connection-string constructor validates its input, then fills
 * DatabaseInformation with the database name and an administrative connection string by casting
 * itself to the subclass. CheckDatabase then runs a server test followed by a database test and
 * returns that same DatabaseInformation instance, which the tests fill in place.
 * GetSourceFromInstallationConfig turns installer settings into a DatabaseSource for these
 * helpers.
 */
using ProductVersion = cyravik.Contract.Common.ProductVersion;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.AdminContract.Common;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Principal;

namespace cyravik.Admin.Logic.Database
{
    public abstract class DatabaseManager
    {
        public const string DEFAULT_DATABASE_LANGUAGE = "de";
        /// <summary>
        /// Logger
        /// </summary>
        protected static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Services.Maintenance.Database.DatabaseManager");

        /// <summary>
        /// Set only by the single-argument constructor; the engine/connection-string constructor
        /// leaves it unset.
        /// </summary>
        public DatabaseSource _databaseSource { get; private set; }

        /// <summary>
        /// Created by the engine/connection-string constructor and later updated in place by
        /// CheckDatabase; with the single-argument constructor it keeps its null initial value.
        /// </summary>
        protected DatabaseInformation DatabaseInformation { get; private set; } = null;


        /// <summary>
        /// Create DatabaseManager from Source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DatabaseManager CreateDatabaseManager(DatabaseSource source)
        {
            // Any engine other than MSSQL or PostgreSQL ends in the exception below, including
            // none, which GetSourceFromInstallationConfig sets for unknown types. The MSSQL
            // manager already builds its connection string and reads the database name while it is
            // constructed, so a malformed source can also throw here.
            DatabaseManager dbm = null;
            if (source.DatabaseEngine == dvDatabaseEngine.MSSQL)
            {
                dbm = new DatabaseManagerMSSQL(source);
            }
            else if (source.DatabaseEngine == dvDatabaseEngine.PostgreSQL)
            {
                dbm = new DatabaseManagerPostgreSQL(source);
            }
            else
            {
                _log.Error("Wrong database engine");
                throw new Exception("Wrong database engine");
            }
            return dbm;
        }


        public static string GetConnectionStringFromSource(DatabaseSource source)
        {
            if (source.DatabaseEngine == dvDatabaseEngine.MSSQL)
            {
                return DatabaseManagerMSSQL.GetConnectionStringFromSource(source);
            }
            else if (source.DatabaseEngine == dvDatabaseEngine.PostgreSQL)
            {
                return DatabaseManagerPostgreSQL.GetConnectionStringFromSource(source);
            }
            else
            {
                _log.Error("Wrong database engine");
                throw new Exception("Wrong database engine");
            }
        }


        /// <summary>
        /// Each call makes a fresh ConnectionGuid, so two calls for the same source give
        /// connections with different Guids. The string comes from GetConnectionStringFromSource,
        /// which throws for an unsupported engine before anything is returned.
        /// </summary>
        public static DatabaseConnection GetConnectionFromSource(DatabaseSource source, string connectionName = "Default")
        {
            DatabaseConnection res = new DatabaseConnection();
            res.ConnectionDatabaseEngine = source.DatabaseEngine;
            res.ConnectionGuid = Guid.NewGuid();
            res.ConnectionName = connectionName;
            res.ConnectionString = GetConnectionStringFromSource(source);
            return res;
        }


        /// <summary>
        /// Ctor from source
        /// </summary>
        /// <param name="source"></param>
        protected DatabaseManager(DatabaseSource source)
        {
            _databaseSource = source;
        }


        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="databaseEngine"></param>
        /// <param name="connectionString"></param>
        protected DatabaseManager(dvDatabaseEngine databaseEngine, string connectionString)
        {
            DatabaseInformation = new DatabaseInformation();

            if (databaseEngine != dvDatabaseEngine.PostgreSQL && databaseEngine != dvDatabaseEngine.MSSQL)
            {
                _log.Error("No valid databaseengine type was choosen for database connection. Please check the database configuration.");
                throw new Exception("No valid databaseengine type was choosen for database connection. Please check the database configuration.");
            }
            DatabaseInformation.Engine = databaseEngine;
            if (string.IsNullOrEmpty(connectionString))
            {
                _log.Error("An empty connection string was configured for database connection. Please check the database configuration.");
                throw new Exception("An empty connection string was configured for database connection. Please check the database configuration.");
            }
            // Must be set before the two subclass calls below, because they parse this value from
            // DatabaseInformation. Those calls run inside the base constructor, before any
            // subclass constructor body.
            DatabaseInformation.Connectionstring = connectionString;
            try
            {
                DatabaseInformation.Name = GetDatabaseName();
            }
            catch (Exception)
            {
                // The caught exception's details are not passed on; only this generic message
                // leaves the constructor.
                _log.Error("Error while reading connectionstring from database configuration. Please check the database configuration.");
                throw new Exception("Error while reading connectionstring from database configuration. Please check the database configuration.");
            }
            // The administrative string targets the same server for tests that must work even when
            // the target database is missing; the MSSQL manager switches it to the master catalog.
            if (DatabaseInformation.Engine == dvDatabaseEngine.MSSQL)
            {
                DatabaseInformation.Administrationconnectionstring = (this as DatabaseManagerMSSQL).GetAdministrativeConnectionString();
            }
            else if (DatabaseInformation.Engine == dvDatabaseEngine.PostgreSQL)
            {
                DatabaseInformation.Administrationconnectionstring = (this as DatabaseManagerPostgreSQL).GetAdministrativeConnectionString();
            }
            else
            {
            _log.Error("Wrong database engine");
                throw new Exception("Wrong database engine");
            }
        }


        /// <summary>
        /// Both tests run on a worker thread and the caller blocks on Join, so the call behaves
        /// synchronously. The server test must come first, because TestDatabaseConnection reads
        /// Cancreatedatabase when it sets UpdateOrCreatePossible. Repeated calls overwrite the
        /// fields of the same returned instance.
        /// </summary>
        public DatabaseInformation CheckDatabase()

        {
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                _log.Info("Checking for database");
                DatabaseInformation.Cancreatedatabase = TestServerConnection();
                TestDatabaseConnection();
            });
            thread.Start();
            thread.Join();
            return DatabaseInformation;
        }

        private bool TestServerConnection()
        {
            if (DatabaseInformation.Engine == dvDatabaseEngine.MSSQL)
            {
                // Three attempts, 1000 ms apart. The MSSQL manager sleeps after every failed
                // attempt, the last one included, so an unreachable server costs about three
                // seconds plus the connect timeouts.
                return (this as DatabaseManagerMSSQL).TestServerConnection(3, 1000);
            }
            else if (DatabaseInformation.Engine == dvDatabaseEngine.PostgreSQL)
            {
                return (this as DatabaseManagerPostgreSQL).TestServerConnection(3, 1000);
            }
            return false;
        }


        private bool TestDatabaseConnection()
        {
            // These defaults are what gets stored when no engine-specific test runs.
            ProductVersion _version = new ProductVersion(0, 0, 0, 0);
            bool _isCyravikDatabase = false;
            bool _isEmptyDatabase = false;
            bool _databaseExists = false;
            OemBrand _brand = OemBrand.ALL;
            bool _IsConnected = false;

            bool _canUpdateDatabase = true;
            bool _versionMatch = true;
            string _language = null;


            if (DatabaseInformation.Engine == dvDatabaseEngine.MSSQL)
            {
                // A single attempt. The MSSQL manager raises the 0 ms pause to 100 ms, so a failed
                // attempt adds one 100 ms sleep.
                _IsConnected = (this as DatabaseManagerMSSQL).TestDatabaseConnection(1, 0, out _isCyravikDatabase, out _isEmptyDatabase, out _databaseExists, out _version, out _brand, out _language);
            }
            else if (DatabaseInformation.Engine == dvDatabaseEngine.PostgreSQL)
            {
                _IsConnected = (this as DatabaseManagerPostgreSQL).TestDatabaseConnection(1, 0, out _isCyravikDatabase, out _isEmptyDatabase, out _databaseExists, out _version, out _brand, out _language);
            }
            DatabaseInformation.Iscyravikdatabase = _isCyravikDatabase;
            DatabaseInformation.Isemptydatabase = _isEmptyDatabase;
            DatabaseInformation.Databaseexists = _databaseExists;
            DatabaseInformation.Version = _version;
            // The brand is overwritten only when the engine reports a non-default value; otherwise
            // the brand already held in DatabaseInformation stays.
            if (_brand != default(OemBrand))
            {
                DatabaseInformation.OemBrand = _brand;
            }
            DatabaseInformation.Language = _language;

            // UPDATE POSSIBLE
            //Update
            _versionMatch = _isCyravikDatabase && _version >= new ProductVersion(1, 8, 7, 0);
            
            //NOTCREATE
            _versionMatch |= _databaseExists && _isEmptyDatabase;
            
            //CREATE
            _canUpdateDatabase &= (_isCyravikDatabase == false && _databaseExists == false && DatabaseInformation.Cancreatedatabase);
            
            DatabaseInformation.UpdateOrCreatePossible = (_versionMatch || _canUpdateDatabase);

            // Only the connection result is returned; all findings reach callers through
            // DatabaseInformation.
            return _IsConnected;
        }


        private string GetDatabaseName()
        {
            if (DatabaseInformation.Engine == dvDatabaseEngine.MSSQL)
            {
                return (this as DatabaseManagerMSSQL).GetDatabaseName();
            }
            else if (DatabaseInformation.Engine == dvDatabaseEngine.PostgreSQL)
            {
                return (this as DatabaseManagerPostgreSQL).GetDatabaseName();
            }
            else
            {
                _log.Error("Wrong database engine");
                throw new Exception("Wrong database engine");
            }
        }

        /// <summary>
        /// Both PostgreSQL installation types map to the PostgreSQL engine. Any other type gives
        /// engine none, which CreateDatabaseManager and GetConnectionStringFromSource reject with
        /// an exception.
        /// </summary>
        internal static DatabaseSource GetSourceFromInstallationConfig(InstallConfiguration installConfig)
        {
            DatabaseSource source = new DatabaseSource();
            switch (installConfig.DatabaseType)
            {
                case dvDatabaseType.POSTGRESQL_SEPARATE:
                case dvDatabaseType.POSTGRESQL_EMBEDDED:
                    source.DatabaseEngine = dvDatabaseEngine.PostgreSQL;
                    break;
                case dvDatabaseType.MsSql:
                    source.DatabaseEngine = dvDatabaseEngine.MSSQL;
                    break;
                default:
                    source.DatabaseEngine = dvDatabaseEngine.none;
                    break;
            }
            source.Database = installConfig.DatabaseName;
            source.Host = installConfig.DatabaseServer;
            source.Port = installConfig.DatabasePort;
            source.Authentication = installConfig.DatabaseAuthentication;

            // Windows takes the installation's service user rather than the database service user,
            // and any other authentication value leaves Username and Password unset. The MSSQL
            // connection string uses these credentials only for Credential.
            if (source.Authentication == dvDatabaseAuthentication.Credential)
            {
                source.Username = installConfig.DatabaseServiceUser;
                source.Password = installConfig.DatabaseServicePassword;
            }
            else if (source.Authentication == dvDatabaseAuthentication.Windows)
            {
                source.Username = installConfig.ServiceUser;
                source.Password = installConfig.ServicePassword;
            }
            return source;
        }
    }
}
