/*
 * Class-level attribute, at most one per class, that carries a client plugin's guid, class name,
 * display name and description as strings.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.ClientPlugin {
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false )]
    public class ClientPluginInfoAttribute : Attribute{
        public ClientPluginInfoAttribute() : base() {}
        /// <summary>
        /// ClientPluginGuid and ClientPluginClassName share Order 10, so DataContractSerializer
        /// writes them alphabetically, with the class name first.
        /// </summary>
        [DataMember(Order = 10)]
        public string ClientPluginGuid {get; set;}
        [DataMember(Order = 10)]
        public string ClientPluginClassName {get; set;}
        [DataMember(Order = 11)]
        public string ClientPluginName {get; set;}
        [DataMember(Order = 12)]
        public string ClientPluginDescription {get; set;}
    }
}
