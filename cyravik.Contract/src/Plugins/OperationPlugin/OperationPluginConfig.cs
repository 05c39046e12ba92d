/*
 * DataContract pairing an operation plugin's list of configuration values with its
 * dtoOperationpluginconfiguration record. The value type derives from dvObjectProperty and may
 * mark a property only once.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.OperationPlugin {
    [DataContract]
    public class OperationPluginConfig {
        [DataMember(Order = 1)]
        public List<OperationPluginConfigurationValue> Values { get; set; }

        [DataMember(Order = 2)]
        public dtoOperationpluginconfiguration Config { get; set; }
    }

    [DataContract]
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false)]

    public class OperationPluginConfigurationValue : dvObjectProperty { }
}
