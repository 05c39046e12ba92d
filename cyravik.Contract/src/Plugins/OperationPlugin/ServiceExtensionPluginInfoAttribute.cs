/*
 * Class-level attribute, allowed at most once per class, that carries a plugin's class, name and
 * description strings and is also a data contract so those values can be serialized.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.OperationPlugin
{
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ServiceExtensionPluginInfoAttribute : Attribute
    {
        public ServiceExtensionPluginInfoAttribute()
        {
        }

        /// <summary>
        /// Orders 10, 11 and 12 fix the serialized sequence of these three properties.
        /// </summary>
        [DataMember(Order = 10)]
        public string ServiceExtensionPluginClass { get; set; }

        [DataMember(Order = 11)]
        public string ServiceExtensionPluginName { get; set; }

        [DataMember(Order = 12)]
        public string ServiceExtensionPluginDescription { get; set; }
    }
}
