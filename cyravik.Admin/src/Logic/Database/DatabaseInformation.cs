/*
 * Carries the result of one database check between DatabaseManager and its callers. The
 * DatabaseManager constructor creates an instance and fills Engine, Connectionstring, Name and
 * Administrationconnectionstring in that order. CheckDatabase then writes Cancreatedatabase from
 * the server test. TestDatabaseConnection writes the existence, content, version, brand and
 * language results, and last of all derives UpdateOrCreatePossible from them. CheckDatabase
 * returns this same instance, so a later check overwrites the values of an earlier one.
 */
using ProductVersion = cyravik.Contract.Common.ProductVersion;
using cyravik.AdminContract.Common;
using System;

namespace cyravik.Admin.Logic.Database
{
    /// <summary>
    /// Holds the outcome of one database check. Every property has its own lock, so each single
    /// read or write is atomic, but reading several properties together gives no consistent
    /// snapshot.
    /// </summary>
    public class DatabaseInformation
    {

        private object _databaseExistsLock = new object();
        /// <summary>
        /// Becomes true only after opening the target database itself succeeds. A failed open
        /// leaves it false, whatever the cause.
        /// </summary>
        private bool _databaseExists = false;
        /// <summary>
        /// true if databaseexists
        /// </summary>
        public bool Databaseexists
        {
            get
            {
                lock (_databaseExistsLock)
                {
                    return _databaseExists;
                }
            }
            set
            {
                lock (_databaseExistsLock)
                {
                    _databaseExists = value;
                }
            }
        }

        private object _isCyravikDatabaseLock = new object();
        /// <summary>
        /// True only when dwadmin.configuration held a Version value that could be read and parsed.
        /// Brand and language are checked only in that case.
        /// </summary>
        private bool _isCyravikDatabase = false;
        /// <summary>
        /// true if cyravik database
        /// </summary>
        public bool Iscyravikdatabase
        {
            get
            {
                lock (_isCyravikDatabaseLock)
                {
                    return _isCyravikDatabase;
                }
            }
            set
            {
                lock (_isCyravikDatabaseLock)
                {
                    _isCyravikDatabase = value;
                }
            }
        }

        private object _isEmptyDatabaseLock = new object();
        /// <summary>
        /// True when the database has no user tables. Together with Databaseexists, this alone
        /// makes UpdateOrCreatePossible true.
        /// </summary>
        private bool _isEmptyDatabase = false;
        /// <summary>
        /// true if database is empty
        /// </summary>
        public bool Isemptydatabase
        {
            get
            {
                lock (_isEmptyDatabaseLock)
                {
                    return _isEmptyDatabase;
                }
            }
            set
            {
                lock (_isEmptyDatabaseLock)
                {
                    _isEmptyDatabase = value;
                }
            }
        }

        private object _updateOrCreatePossibleLock = new object();
        private bool _updateOrCreatePossible = false;
        /// <summary>
        /// true if update/create database is possible
        /// </summary>
        public bool UpdateOrCreatePossible
        {
            get
            {
                lock (_updateOrCreatePossibleLock)
                {
                    return _updateOrCreatePossible;
                }
            }
            set
            {
                lock (_updateOrCreatePossibleLock)
                {
                    _updateOrCreatePossible = value;
                }
            }
        }

        private object _canCreateDatabaseLock = new object();
        /// <summary>
        /// Written from the server test against the administrative connection string before the
        /// database test runs, because the UpdateOrCreatePossible rule reads it.
        /// </summary>
        private bool _canCreateDatabase = false;
        /// <summary>
        /// create database possible
        /// </summary>
        public bool Cancreatedatabase
        {
            get
            {
                lock (_canCreateDatabaseLock)
                {
                    return _canCreateDatabase;
                }
            }
            set
            {
                lock (_canCreateDatabaseLock)
                {
                    _canCreateDatabase = value;
                }
            }
        }

        private object _versionLock = new object();
        private ProductVersion _version = new ProductVersion(0, 0, 0, 0);
        /// <summary>
        /// current Version of DB, 0 if empty/not setup
        /// </summary>
        public ProductVersion Version
        {
            get
            {
                lock (_versionLock)
                {
                    // Returns a clone so callers cannot change the stored version through the
                    // returned object. The setter stores the given instance without copying it.
                    return (ProductVersion)_version.Clone();
                }
            }
            set
            {
                lock (_versionLock)
                {
                    _version = value;
                }
            }
        }

        private object __availableVersionLock = new object();
        private ProductVersion _availableversion = new ProductVersion(0, 0, 0, 0);
        /// <summary>
        /// available Version in MSI  (for update). 0 if no update avilable or no MSI setup
        /// </summary>
        public ProductVersion AvailableVersion
        {
            get
            {
                lock (__availableVersionLock)
                {
                    // Cloned for the same reason as Version.
                    return (ProductVersion)_availableversion.Clone();
                }
            }
            set
            {
                lock (__availableVersionLock)
                {
                    _availableversion = value;
                }
            }
        }

        private object _engineLock = new object();
        /// <summary>
        /// Starts at none. The DatabaseManager constructor sets it first and throws for any engine
        /// other than MSSQL or PostgreSQL, so later dispatch always finds a matching subclass.
        /// </summary>
        private dvDatabaseEngine _engine = dvDatabaseEngine.none;
        /// <summary>
        /// Database Engines
        /// </summary>
        public dvDatabaseEngine Engine
        {
            get
            {
                lock (_engineLock)
                {
                    return _engine;
                }
            }
            set
            {
                lock (_engineLock)
                {
                    _engine = value;
                }
            }
        }

        private object _nameLock = new object();
        /// <summary>
        /// Taken from the connection string. For MSSQL it is the initial catalog, which is empty
        /// when the string names none.
        /// </summary>
        private string _name;
        public string Name
        {
            get
            {
                lock (_nameLock)
                {
                    return _name;
                }
            }
            set
            {
                lock (_nameLock)
                {
                    _name = value;
                }
            }
        }

        private object _connectionStringLock = new object();
        /// <summary>
        /// Set once by the DatabaseManager constructor, which throws on a null or empty value
        /// before storing it.
        /// </summary>
        private string _connectionString;
        public string Connectionstring
        {
            get
            {
                lock (_connectionStringLock)
                {
                    return _connectionString;
                }
            }
            set
            {
                lock (_connectionStringLock)
                {
                    _connectionString = value;
                }
            }
        }

        private object _administrationConnectionStringLock = new object();
        /// <summary>
        /// For MSSQL this is Connectionstring with the catalog switched to master, so the server
        /// test can connect before the target database exists.
        /// </summary>
        private string _administrationConnectionString;
        public string Administrationconnectionstring
        {
            get
            {
                lock (_administrationConnectionStringLock)
                {
                    return _administrationConnectionString;
                }
            }
            set
            {
                lock (_administrationConnectionStringLock)
                {
                    _administrationConnectionString = value;
                }
            }
        }

        private object _indexDirectoryLock = new object();
        private string _indexDirectory;
        public string Indexdirectory
        {
            get
            {
                lock (_indexDirectoryLock)
                {
                    return _indexDirectory;
                }
            }
            set
            {
                lock (_indexDirectoryLock)
                {
                    _indexDirectory = value;
                }
            }
        }

		private object _oemBrandLock = new object();
		/// <summary>
		/// Stays at the enum default until a check stores a brand, because TestDatabaseConnection
		/// never writes the default value.
		/// </summary>
		private OemBrand _oemBrand;
		public OemBrand OemBrand
		{
			get
			{
				lock (_oemBrandLock)
				{
					return _oemBrand;
				}
			}
			set
			{
				lock (_oemBrandLock)
				{
					_oemBrand = value;
				}
			}
		}

		private object _languageLock = new object();
        /// <summary>
        /// Stays null unless a non-empty value was read or the default "de" was written. Each check
        /// overwrites it, even with null.
        /// </summary>
        private string _language;
        public string Language
        {
            get
            {
                lock (_languageLock)
                {
                    return _language;
                }
            }
            set
            {
                lock (_languageLock)
                {
                    _language = value;
                }
            }
        }
    }
}
