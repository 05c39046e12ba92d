/*
 * Single-use class attribute holding a service-extension plugin's class, display name and
 * description strings, which DataContractSerializer writes in Order 10, 11 and 12.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.ServiceExtensionPlugin {
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false )]
    public class ServiceExtensionPluginInfoAttribute : Attribute {
        public ServiceExtensionPluginInfoAttribute() : base() {}

        [DataMember(Order = 10)]
        public string ServiceExtensionPluginClass {get; set;}
        [DataMember(Order = 11)]
        public string ServiceExtensionPluginName {get; set;}
        [DataMember(Order = 12)]
        public string ServiceExtensionPluginDescription {get; set;}
    }
}
