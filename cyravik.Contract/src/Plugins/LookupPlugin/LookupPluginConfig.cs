/*
 * DataContract types for lookup plugin settings. LookupPluginConfig bundles a list of
 * configuration values and a list of field configurations, and each field configuration can carry
 * its own list of extended values. Every element type here derives from dvObjectProperty.
 */
using cyravik.Contract.Common;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.LookupPlugin {
    [DataContract]
    public class LookupPluginConfig {
        [DataMember(Order = 1)]
        public List<LookupPluginConfigurationValue> Values { get; set; }

        [DataMember(Order = 2)]
        public List<LookupPluginFieldConfiguration> Fields { get; set; }
    }

    [DataContract]
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class LookupPluginExtendedFieldConfigurationValue : dvObjectProperty { }

    [DataContract]
    public class LookupPluginFieldConfiguration : dvObjectProperty {
        [DataMember(Order = 200)]
        public List<LookupPluginExtendedFieldConfigurationValue> ExtendedConfigurationValues {get; set;}
    }

    [DataContract]
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false)]
    public class LookupPluginConfigurationValue : dvObjectProperty { }
}
