/*
 * Defines the POST-only /startinstallation request, which carries the settings for an installation
 * run: target folders, service and database credentials, HTTPS port, system name, database
 * connection settings, and flags for migrate, update and install. The response holds only a
 * ResponseStatus. SessionGuid is declared last but has Order 1, so it leads the serialized member
 * order, and the installation settings follow from Order 11.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Common;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Returns all required steps for installation")]
    [Route("/startinstallation", "POST")]
    [DataContract]
    public class StartInstallation : IRequiresAdminSession
    {
        [DataMember(Order = 11)]
        public string BaseInstallationFolder { get; set; }

        [DataMember(Order = 12)]
        public string ServiceUser { get; set; }

        [DataMember(Order = 13)]
        public string ServicePassword { get; set; }

        [DataMember(Order = 14)]
        public string DatabaseServiceUser { get; set; }

        [DataMember(Order = 15)]
        public string DatabaseServicePassword { get; set; }

        /// <summary>
        /// A plain int, so an omitted port arrives as 0.
        /// </summary>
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

        //Migration Parameter
        [DataMember(Order = 23)]
        public bool Migrate { get; set; }

        /// <summary>
        /// Migrate, Update and Install are three separate bools that each default to false, and
        /// this type does not restrict which combinations a client sends.
        /// </summary>
        [DataMember(Order = 24)]
        public bool Update { get; set; }

        [DataMember(Order = 25)]
        public bool Install { get; set; }

        [DataMember(Order = 26)]
        public string BackupFolder { get; set; }

        [DataMember(Order = 27)]
        public string DatabaseLanguage { get; set; }

        /// <summary>
        /// Enum-typed, so an omitted value deserializes to the enum's zero value.
        /// </summary>
        [DataMember(Order = 28)]
        public dvDatabaseAuthentication DatabaseAuthentication { get; set; }

        [DataMember(Order = 29)]
        public dvDatabaseType DatabaseType { get; set; }

        [DataMember(Order = 30)]
        public string DatabaseName { get; set; }

        [DataMember(Order = 31)]
        public string DatabaseServer { get; set; }

        /// <summary>
        /// Paired with DatabaseServer to address the database; as a plain int it arrives as 0 when
        /// omitted.
        /// </summary>
        [DataMember(Order = 31)]
        public int DatabasePort { get; set; }

        [DataMember(Order = 32)]
        public bool ShowApiConnectionKey { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class StartInstallationResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
