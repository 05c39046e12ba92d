using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using ServiceStack;
using System.ComponentModel;
using cyravik.Contract.Interfaces;


namespace cyravik.Contract.Operations.CloudServiceGatewayPlugin
{
    /// <summary>
    /// Request object for deleting cloud service gateway plugins. Despite this is named Admin call, this operation checks <strong>ReadAttributesGroup</strong> and then DeleteAttributesGroup permissions
    /// </summary>
    [DataContract]
    [Description("Deletes an instance of an cloud service gateway plugin with the given CloudServiceGatewayPluginConfigurationId and unloads it")]
    [Route("/admin_deletecloudservicegatewaypluginconfiguration", "POST")]
    public class Admin_DeleteCloudServiceGatewayPluginConfiguration : IRequiresDvSession
    {
        // REQUIRED PARAMETERS
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// List of CloudServiceGatewayPluginConfiguration ids
        /// </summary>
        [DataMember(Order = 10)]
        public List<int> CloudServiceGatewayPluginConfigurationIds { get; set; }
    }

    /// <summary>
    /// Carries only the status; nothing confirms which ids were unloaded.
    /// </summary>
    [DataContract]
    public class Admin_DeleteCloudServiceGatewayPluginConfigurationResponse : IHasResponseStatus
    {
        /// <summary>
        /// Order 1 keeps ResponseStatus first in the wire order.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
