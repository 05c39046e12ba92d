using cyravik.AdminContract.Common;
using cyravik.AdminContract.Configuration;
using System;
using System.Runtime.Serialization;

namespace cyravik.Admin.Data
{
    /// <summary>
    /// Settings of an installation, upgrade or migration run (the wizard's StartInstallation plus what
    /// the admin service adds: the uploaded licence file and the API connection it read).
    /// </summary>
    public class InstallConfiguration
    {
        public string BaseInstallationFolder { get; set; }
        public string ServiceUser { get; set; }
        public string ServicePassword { get; set; }
        public string DatabaseServiceUser { get; set; }
        public string DatabaseServicePassword { get; set; }
        public int HttpsPort { get; set; }
        public string DatabaseFolder { get; set; }
        public string DocumentsFolder { get; set; }
        public string IndexFolder { get; set; }
        public string LogFolder { get; set; }
        public string ImportFolder { get; set; }
        public string SystemName { get; set; }
        public bool Migrate { get; set; }
        public bool Update { get; set; }
        public bool Install { get; set; }
        public string BackupFolder { get; set; }
        public string DatabaseLanguage { get; set; }
        public string OrganisationalSubfolder { get; set; }
        public bool Finished { get; set; }
        public bool Progressing { get; set; }
        public string ConnectionKey { get; set; }
        public string ClientUrl { get; set; }
        public dvDatabaseAuthentication DatabaseAuthentication { get; set; }
        public dvDatabaseType DatabaseType { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseServer { get; set; }
        public int DatabasePort { get; set; }
        public bool SkipSystemName { get; set; }
        public dvDatabaseType AllowedDatabaseTypes { get; set; }
        public bool ShowApiConnectionKey { get; set; }

        /// <summary>
        /// Full path of the licence file uploaded for this run.
        /// </summary>
        public string LicenseFile { get; set; }

        /// <summary>
        /// API user and system password read from the connection key.
        /// </summary>
        public ConnectionSettings Result_ApiConnection { get; set; }
    }

    /// <summary>
    /// A database server and the database on it, as the wizard or a connection check names it.
    /// </summary>
    public class DatabaseSource
    {
        public dvDatabaseEngine DatabaseEngine { get; set; }
        public string Host { get; set; }
        public string Database { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public dvDatabaseAuthentication Authentication { get; set; }

        /// <summary>
        /// Set when a member was changed after loading.
        /// </summary>
        public bool IsChanged { get; set; }
    }

    /// <summary>
    /// A named database connection of the admin service (stored as a list in the .connections file).
    /// </summary>
    [DataContract]
    public class DatabaseConnection
    {
        [DataMember(Order = 1)] public Guid ConnectionGuid { get; set; }
        [DataMember(Order = 2)] public string ConnectionString { get; set; }
        [DataMember(Order = 3)] public string ConnectionName { get; set; }
        [DataMember(Order = 4)] public dvDatabaseEngine ConnectionDatabaseEngine { get; set; }

        /// <summary>
        /// Set when a member was changed after loading.
        /// </summary>
        public bool IsChanged { get; set; }
    }
}
