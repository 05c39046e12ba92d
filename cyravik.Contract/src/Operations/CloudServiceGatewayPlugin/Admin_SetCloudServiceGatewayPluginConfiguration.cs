using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using ServiceStack;
using System.ComponentModel;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;

namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Request object for creating a configuration of a plugin. Despite this is named Admin call, this operation checks <strong>PrivilegedAccessToCloudServiceGatewayPlugins</strong> permission.
    /// </summary>
    [DataContract]
    [Description("Sets or creates a new instance of an cloud service gateway plugin with the given configuration")]
    [Route("/admin_setcloudservicegatewaypluginconfiguration", "POST")]
    public class Admin_SetCloudServiceGatewayPluginConfiguration : IRequiresDvSession
    {
        
        // REQUIRED PARAMETERS
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }


        /// <summary>
        /// <strong>SetCloudServiceGatewayPluginConfiguration</strong> contains the required informations about a new cloud service gateway plugin
        /// </summary>
        [DataMember(Order = 10)]
        public dtoCloudservicegatewaypluginconfiguration CloudServiceGatewayPluginConfiguration { get; set; }

        /// <summary>
        /// These values are sent separately from the configuration DTO, under their own member
        /// number, 11.
        /// </summary>
        [DataMember(Order = 11)]
        public IList<CloudServiceGatewayPluginConfigurationValue> ConfigurationPropertyList { get; set; }


    }

    /// <summary>
    /// Carries only the status; an id given to a new configuration is not returned here.
    /// </summary>
    [DataContract]
    public class Admin_SetCloudServiceGatewayPluginConfigurationResponse : IHasResponseStatus
    {
        /// <summary>
        /// Order 1 keeps ResponseStatus first in the wire order.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
