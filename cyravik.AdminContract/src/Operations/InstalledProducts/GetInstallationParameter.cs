/*
 * Defines the POST or GET /getinstallationparameter request, which sends only the admin session
 * GUID. The response returns a dtoInstallConfiguration together with an array of database language
 * strings.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Returns all found informations for a possible installation, migration or update process")]
    [Route("/getinstallationparameter", "POST,GET")]
    [DataContract]
    public class GetInstallationParameter : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetInstallationParameterResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 2)]
        public dtoInstallConfiguration InstallationParameter { get; set; }

        /// <summary>
        /// Language names as plain strings; the DataMember orders put ResponseStatus first, then
        /// the configuration, then this array.
        /// </summary>
        [DataMember(Order = 3)]
        public string[] DatabaseLanguages { get; set; }
    }
}
