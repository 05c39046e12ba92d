/*
 * Carries the settings for an install, migration or update: folders, service and database
 * accounts, the HTTPS port, database connection details and progress flags. Each member has an
 * explicit DataMember Order from 11 to 40, which fixes its position in serializers that honour
 * member order.
 */
using System.Runtime.Serialization;
using dvDatabaseType = cyravik.AdminContract.Common.dvDatabaseType;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoInstallConfiguration
    {
        [DataMember(Order = 11)]
        public string BaseInstallationFolder { get; set; }

        [DataMember(Order = 12)]
        public string ServiceUser { get; set; }

        /// <summary>
        /// ServicePassword and DatabaseServicePassword are plain string members and are serialized
        /// like any other member.
        /// </summary>
        [DataMember(Order = 13)]
        public string ServicePassword { get; set; }

        [DataMember(Order = 14)]
        public string DatabaseServiceUser { get; set; }

        [DataMember(Order = 15)]
        public string DatabaseServicePassword { get; set; }

        [DataMember(Order = 16)]
        public int HttpsPort { get; set; }

        [DataMember(Order = 17)]
        public string DatabaseFolder { get; set; }

        [DataMember(Order = 18)]
        public string DocumentsFolder { get; set; }

        [DataMember(Order = 19)]
        public string IndexFolder { get; set; }

        [DataMember(Order = 20)]
        public string LogFolder { get; set; }

        [DataMember(Order = 21)]
        public string ImportFolder { get; set; }

        [DataMember(Order = 22)]
        public string SystemName { get; set; }

        /// <summary>
        /// Migrate, Update and Install are three independent booleans; this class does not stop
        /// more than one being true.
        /// </summary>
        [DataMember(Order = 23)]
        public bool Migrate { get; set; }

        [DataMember(Order = 24)]
        public bool Update { get; set; }

        [DataMember(Order = 25)]
        public bool Install { get; set; }

        [DataMember(Order = 26)]
        public string BackupFolder { get; set; }

        [DataMember(Order = 27)]
        public string DatabaseLanguage { get; set; }

        [DataMember(Order = 28)]
        public string OrganisationalSubfolder { get; set; }

        /// <summary>
        /// Finished and Progressing are also independent flags; this class does not couple them.
        /// </summary>
        [DataMember(Order = 29)]
        public bool Finished { get; set; }

        [DataMember(Order = 30)]
        public bool Progressing { get; set; }

        [DataMember(Order = 31)]
        public string ConnectionKey { get; set; }

        [DataMember(Order = 32)]
        public string ClientUrl { get; set; }

        [DataMember(Order = 33)]
        public Common.dvDatabaseAuthentication DatabaseAuthentication { get; set; }

        [DataMember(Order = 34)]
        public Common.dvDatabaseType DatabaseType { get; set; }

        [DataMember(Order = 35)]
        public string DatabaseName { get; set; }

        [DataMember(Order = 36)]
        public string DatabaseServer { get; set; }

        [DataMember(Order = 37)]
        public int DatabasePort { get; set; }

        [DataMember(Order = 38)]
        public bool SkipSystemName { get; set; }

        /// <summary>
        /// AllowedDatabaseTypes uses the same enum type as DatabaseType (Order 34).
        /// </summary>
        [DataMember(Order = 39)]
        public dvDatabaseType AllowedDatabaseTypes { get; set; }

        [DataMember(Order = 40)]
        public bool ShowApiConnectionKey { get; set; }
    }
}
