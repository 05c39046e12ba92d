/*
 * Defines the POST-only /updatedatabase request, which sends a product folder name, a language
 * string and the session GUID. Its response holds only ResponseStatus.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;
using cyravik.Contract.Dto;

namespace cyravik.AdminContract.Operations.Maintenance
{
    [Description("Returns information about the current database")]
    [Route("/updatedatabase", "POST")]
    [DataContract]
    public class UpdateDatabase : IRequiresAdminSession
    {
        [DataMember(Order = 11)]
        public string ProductFolderName { get; set; }

        /// <summary>
        /// A free-form string; GetDatabaseInformation and GetInstallationParameter return
        /// DatabaseLanguages arrays a client can pick a value from.
        /// </summary>
        [DataMember(Order = 12)]
        public string Language { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class UpdateDatabaseResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
