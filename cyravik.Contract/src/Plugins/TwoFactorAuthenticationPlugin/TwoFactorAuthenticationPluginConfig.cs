/*
 * DataContract holding a list of two-factor authentication plugin configuration values, each a
 * dvObjectProperty subtype that may mark a property only once.
 */
using cyravik.Contract.Common;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin {
    [DataContract]
    public class TwoFactorAuthenticationPluginConfig {
        [DataMember(Order = 1)]
        public List<TwoFactorAuthenticationPluginConfigurationValue> Values { get; set; }
    }
    
    [DataContract]
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false)]
    public class TwoFactorAuthenticationPluginConfigurationValue : dvObjectProperty { }
}
