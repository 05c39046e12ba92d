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
    /// Request object for gathering registered cloud service gateway plugins. Despite this is named Admin call, this operation checks <strong>ReadAttributesGroup</strong> permission
    /// </summary>
    [DataContract]
    [Description("Gets a list of all avaiable cloud service gateway plugins ")]
    [Route("/admin_getcloudservicegatewayplugins", "GET,POST")]
    public class Admin_GetCloudServiceGatewayPlugins : IRequiresDvSession
    {
        // REQUIRED PARAMETERS
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    /// <summary>
    /// The response holds every registered plugin; the request has no filter.
    /// </summary>
    [DataContract]
    public class Admin_GetCloudServiceGatewayPluginsResponse : IHasResponseStatus
    {
        /// <summary>
        /// Order 1 keeps ResponseStatus first in the wire order.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// Result object
        /// </summary>
        /// <value>
        /// List of cloud service gateway plugin which are registered on the server side.
        /// </value>
        [DataMember(Order = 2)]
        public List<dtoCloudservicegatewayplugin> ResultList { get; set; }
    }
}
