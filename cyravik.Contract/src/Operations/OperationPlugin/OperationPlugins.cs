/*
 * Declares the admin messages for listing operation plugins, listing the plugin configurations of
 * a registered system, and creating, updating or deleting configurations. Each request carries a
 * SessionGuid at Order 1 next to its inputs. Each response carries a ResponseStatus for
 * ServiceStack to fill on error. A configuration travels as a dtoOperationpluginconfiguration
 * record, and its settings travel in a separate list of OperationPluginConfigurationValue items.
 */
using cyravik.Contract.Dto;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Plugins.OperationPlugin;

namespace cyravik.Contract.Operations.OperationPlugin
{
    [Description("Gets a list of all avaiable operation plugins ")]
    [DataContract]
    [Route("/admin_getoperationplugins", "GET,POST")]
    public class Admin_GetOperationPlugins : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    /// <summary>
    /// ResponseStatus is at Order 1 and the list at Order 2 here, while the configurations response
    /// puts its list at Order 10.
    /// </summary>
    [DataContract]
    public class Admin_GetOperationPluginsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 2)]
        public List<dtoOperationplugin> ResultList { get; set; }
    }

    [Description("Retrieves all possible operation plugin configurations for given systemreferenceguid")]
    [DataContract]
    [Route("/admin_getoperationpluginconfigurations", "GET,POST")]
    public class Admin_GetOperationPluginConfigurations : Interfaces.IRequiresDvSession
    {
        /// <summary>
        /// An int; when omitted it arrives as 0.
        /// </summary>
        [DataMember(Order = 10)]
        public int RegisteredSystem { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class Admin_GetOperationPluginConfigurationsResponse : IHasResponseStatus
    {

        [DataMember(Order = 10)]
        public IList<dtoOperationpluginconfiguration> ResultList { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Description("Deletes an instance of an operation plugin with the given OperationPluginCOnfigurationId and unloads it")]
    [DataContract]
    [Route("/admin_deleteoperationpluginconfiguration", "POST")]
    public class Admin_DeleteOperationPluginConfiguration : Interfaces.IRequiresDvSession
    {
        /// <summary>
        /// A list, so one call can carry several configuration ids. A null or empty list carries
        /// none.
        /// </summary>
        [DataMember(Order = 10)]
        public List<int> OperationPluginConfigurationId { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class Admin_DeleteOperationPluginConfigurationResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Description("Sets or creates a new instance of an authentication module with the given configuration")]
    [DataContract]
    [Route("/admin_setoperationpluginconfiguration", "POST")]
    public class Admin_SetOperationPluginConfiguration : Interfaces.IRequiresDvSession
    {
        /// <summary>
        /// The configuration record and its property values are separate members, at Orders 10 and
        /// 11.
        /// </summary>
        [DataMember(Order = 10)]
        public dtoOperationpluginconfiguration OperationPluginConfiguration { get; set; }

        [DataMember(Order = 11)]
        public IList<OperationPluginConfigurationValue> ConfigurationPropertyList { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class Admin_SetOperationPluginConfigurationResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

}
