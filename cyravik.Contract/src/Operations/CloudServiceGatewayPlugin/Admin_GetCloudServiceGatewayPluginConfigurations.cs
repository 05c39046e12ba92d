using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Xsl;

namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Request object for returning all configuration values for a given registered system. Despite this is named Admin call, this operation checks <strong>PrivilegedAccessToCloudServiceGatewayPlugins</strong> permission.
    /// </summary>
    [DataContract]
    [Description("Retrieves all possible Cloud Service Gateway plugin configurations for given systemreferenceguid")]
    [Route("/admin_getcloudservicegatewaypluginconfigurations", "GET,POST")]
    public class Admin_GetCloudServiceGatewayPluginConfigurations : IRequiresDvSession
    {

        // REQUIRED PARAMETERS
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// <strong>RegisteredSystem</strong> is the registred sytem id for which we return available cloud serivice gateway plugin configurations.
        /// </summary>
        [DataMember(Order = 10)]
        public int RegisteredSystem { get; set; }

    }

    /// <summary>
    /// ResultList is declared first, but Order 10 places it after the status on the wire.
    /// </summary>
    [DataContract]
    public class Admin_GetCloudServiceGatewayPluginConfigurationsResponse : IHasResponseStatus
    {
        /// <summary>
        /// An empty list can mean that the given system has no configurations.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoCloudservicegatewaypluginconfiguration> ResultList { get; set; }

        /// <summary>
        /// Order 1 puts the status first.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
