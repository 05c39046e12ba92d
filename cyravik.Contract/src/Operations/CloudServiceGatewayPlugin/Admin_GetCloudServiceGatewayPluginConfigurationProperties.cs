using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Request object for returning the configuration values of an dedicated CloudServiceGatewayPluginConfiguration-Id. Despite this is named Admin call, this operation checks <strong>PrivilegedAccessToCloudServiceGatewayPlugins</strong> permission
    /// </summary>
    [DataContract]
    [Description("Gets an configuration of an Cloud Service Gateway plugin instance")]
    [Route("/admin_getcloudservicegatewaypluginconfigurationproperties", "GET,POST")]
    public class Admin_GetCloudServiceGatewayPluginConfigurationProperties : IRequiresDvSession
    {
        // REQUIRED PARAMETERS
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }


        /// <summary>
        /// Name of plugin
        /// </summary>
        [DataMember(Order = 10)]
        public string CloudServiceGatewayPluginName { get; set; }

        /// <summary>
        /// Name of plugin class
        /// </summary>
        [DataMember(Order = 11)]
        public string CloudServiceGatewayPluginClass { get; set; }

        /// <summary>
        /// System reference id
        /// </summary>
        [DataMember(Order = 11)]
        public int Systemreference { get; set; }

        /// <summary>
        /// Attach Zugferd to PDF export
        /// </summary>
        [DataMember(Order = 11)]
        public bool CloudServiceGatewayAttachZugferdToPdf { get; set; }
    }

    /// <summary>
    /// The property list comes before ResponseStatus in the source, but Order still puts the status
    /// first on the wire.
    /// </summary>
    [DataContract]
    public class Admin_GetCloudServiceGatewayPluginConfigurationPropertiesResponse : IHasResponseStatus
    {
        /// <summary>
        /// <strong>ConfigurationPropertyList</strong> the list of configuration properties
        /// </summary>
        [DataMember(Order = 10)]
        public IList<CloudServiceGatewayPluginConfigurationValue> ConfigurationPropertyList { get; set; }

        /// <summary>
        /// Order 1 puts the status first even though it is declared last here.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
