/*
 * Single-use class attribute naming an operation plugin's class, display name and description,
 * serialized as DataMembers in that order.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.OperationPlugin {
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false )]
    public class OperationPluginInfoAttribute : Attribute{
        public OperationPluginInfoAttribute() : base() {}

        [DataMember(Order = 10)]
        public string OperationPluginClass {get; set;}
        [DataMember(Order = 11)]
        public string OperationPluginName {get; set;}
        [DataMember(Order = 12)]
        public string OperationPluginDescription {get; set;}
    }
}
