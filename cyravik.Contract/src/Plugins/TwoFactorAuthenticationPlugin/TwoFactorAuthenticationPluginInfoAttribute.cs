/*
 * Single-use class attribute carrying a two-factor authentication plugin's class, display name and
 * description strings, which DataContractSerializer writes in Order 10, 11 and 12.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin {
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false )]
    public class TwoFactorAuthenticationPluginInfoAttribute : Attribute{
        public TwoFactorAuthenticationPluginInfoAttribute() : base() {}

        [DataMember(Order = 10)]
        public string TwoFactorAuthenticationPluginClass {get; set;}
        [DataMember(Order = 11)]
        public string TwoFactorAuthenticationPluginName {get; set;}
        [DataMember(Order = 12)]
        public string TwoFactorAuthenticationPluginDescription {get; set;}
    }
}
