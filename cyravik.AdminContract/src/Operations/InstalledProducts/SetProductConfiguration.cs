/*
 * Request and response for POST /setproductconfiguration: the request names a product folder and
 * carries a dtoProductConfiguration plus the session GUID, and the response holds only
 * ResponseStatus.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Writes a configuration file for an installed product")]
    [Route("/setproductconfiguration", "POST")]
    [DataContract]
    public class SetProductConfiguration : IRequiresAdminSession
    {
        /// <summary>
        /// A folder name string, at order 10 ahead of the configuration at 11.
        /// </summary>
        [DataMember(Order = 10)]
        public string FolderName { get; set; }

        [DataMember(Order = 11)]
        public dtoProductConfiguration NewProductConfiguration { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetProductConfigurationResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
