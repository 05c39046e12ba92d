/*
 * Stores the database status that the database manager fills in during each check and reads before
 * updates, backups and restores. Every getter and setter takes the lock of its own field, so a
 * read sees the latest completed write to that value.
 */
using cyravik.Contract.Common;
using System;

namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// Holds the database status shared between threads. Each field has its own lock, so single
    /// reads and writes are atomic, but reading several properties gives no consistent snapshot.
    /// </summary>
    public class DatabaseInformation
    {
        /// <summary>
        /// Each field has its own lock object. A thread holding one field's lock never blocks
        /// access to any other property.
        /// </summary>
        private object _databaseExistsLock = new object();
        private bool _databaseExists = false;
        private object _isCyravikDatabaseLock = new object();
        private bool _isCyravikDatabase = false;
        private object _isEmptyDatabaseLock = new object();
        private bool _isEmptyDatabase = false;
        private object _updateOrCreatePossibleLock = new object();
        private bool _updateOrCreatePossible = false;
        private object _canCreateDatabaseLock = new object();
        private bool _canCreateDatabase = false;
        private object _versionLock = new object();
        private ProductVersion _version = new ProductVersion(0, 0, 0, 0);
        private object __availableVersionLock = new object();
        /// <summary>
        /// This lock name has a doubled underscore and is used only by AvailableVersion.
        /// </summary>
        private ProductVersion _availableversion = new ProductVersion(0, 0, 0, 0);
        private object _engineLock = new object();
        /// <summary>
        /// Defaults to MSSQL until the manager's constructor stores the validated engine.
        /// </summary>
        private DatabaseEngine _engine = DatabaseEngine.MSSQL;
        private object _nameLock = new object();
        /// <summary>
        /// Name and both connection strings start null until the manager's constructor sets them.
        /// </summary>
        private string _name;
        private object _connectionStringLock = new object();
        private string _connectionString;
        private object _administrationConnectionStringLock = new object();
        private string _administrationConnectionString;
        private object _indexDirectoryLock = new object();
        private string _indexDirectory;
        private object _oemBrandLock = new object();
        /// <summary>
        /// Holds the enum's zero value until a brand other than ALL is assigned, either from the
        /// server profile or from the database.
        /// </summary>
        private OemBrand _oemBrand;
        private object _languageLock = new object();
        private string _language;

        /// <summary>
        /// All flags start false, so before the first check every test reports negative.
        /// </summary>
        public bool Databaseexists
        {
            get { lock (_databaseExistsLock) { return _databaseExists; } }
            set { lock (_databaseExistsLock) { _databaseExists = value; } }
        }

        public bool Iscyravikdatabase
        {
            get { lock (_isCyravikDatabaseLock) { return _isCyravikDatabase; } }
            set { lock (_isCyravikDatabaseLock) { _isCyravikDatabase = value; } }
        }

        public bool Isemptydatabase
        {
            get { lock (_isEmptyDatabaseLock) { return _isEmptyDatabase; } }
            set { lock (_isEmptyDatabaseLock) { _isEmptyDatabase = value; } }
        }

        /// <summary>
        /// TestDatabaseConnection computes this from the other flags. Setting those flags one by
        /// one does not recompute it.
        /// </summary>
        public bool UpdateOrCreatePossible
        {
            get { lock (_updateOrCreatePossibleLock) { return _updateOrCreatePossible; } }
            set { lock (_updateOrCreatePossibleLock) { _updateOrCreatePossible = value; } }
        }

        /// <summary>
        /// CheckDatabase first stores server reachability here. TestDatabaseConnection then reads
        /// it to decide whether a new database may be created.
        /// </summary>
        public bool Cancreatedatabase
        {
            get { lock (_canCreateDatabaseLock) { return _canCreateDatabase; } }
            set { lock (_canCreateDatabaseLock) { _canCreateDatabase = value; } }
        }

        public ProductVersion Version
        {
            // The getter returns a clone, so callers cannot change the stored version. The setter
            // stores the given instance itself, and later changes made through the caller's
            // reference reach the stored value.
            get { lock (_versionLock) { return (ProductVersion)_version.Clone(); } }
            set { lock (_versionLock) { _version = value; } }
        }

        public ProductVersion AvailableVersion
        {
            // Works like Version: callers get a clone, and the setter keeps the caller's instance.
            get { lock (__availableVersionLock) { return (ProductVersion)_availableversion.Clone(); } }
            set { lock (__availableVersionLock) { _availableversion = value; } }
        }

        public DatabaseEngine Engine
        {
            get { lock (_engineLock) { return _engine; } }
            set { lock (_engineLock) { _engine = value; } }
        }

        public string Name
        {
            get { lock (_nameLock) { return _name; } }
            set { lock (_nameLock) { _name = value; } }
        }

        public string Connectionstring
        {
            get { lock (_connectionStringLock) { return _connectionString; } }
            set { lock (_connectionStringLock) { _connectionString = value; } }
        }

        public string Administrationconnectionstring
        {
            get { lock (_administrationConnectionStringLock) { return _administrationConnectionString; } }
            set { lock (_administrationConnectionStringLock) { _administrationConnectionString = value; } }
        }

        public string Indexdirectory
        {
            get { lock (_indexDirectoryLock) { return _indexDirectory; } }
            set { lock (_indexDirectoryLock) { _indexDirectory = value; } }
        }

        public OemBrand OemBrand
        {
            // An enum is returned by value, so no clone is needed here.
            get { lock (_oemBrandLock) { return _oemBrand; } }
            set { lock (_oemBrandLock) { _oemBrand = value; } }
        }

        public string Language
        {
            // Null or empty means no language was read. UpdateDatabase then falls back to its
            // argument, and then to "de".
            get { lock (_languageLock) { return _language; } }
            set { lock (_languageLock) { _language = value; } }
        }
    }
}
