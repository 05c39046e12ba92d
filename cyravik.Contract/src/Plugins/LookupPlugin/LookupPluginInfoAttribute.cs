/*
 * Single-use class attribute naming a lookup plugin's class, display name and description; the
 * three strings are DataMembers written in that order.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.LookupPlugin {
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false )]
    public class LookupPluginInfoAttribute : Attribute{
        public LookupPluginInfoAttribute() : base() {}

        [DataMember(Order = 10)]
        public string LookupPluginClass {get; set;}
        [DataMember(Order = 11)]
        public string LookupPluginName {get; set;}
        [DataMember(Order = 12)]
        public string LookupPluginDescription {get; set;}
    }
}
