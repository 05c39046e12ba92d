using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;

namespace cyravik.Contract.Operations.AuthenticationModule
{
    /// <summary>
    /// Gets an configuration of an authentication module instance.
    /// </summary>
    [Description("Gets an configuration of an authentication module instance")]
    [Route("/admin_getauthenticationmoduleconfigurationproperties", Verbs="GET,POST")]
    [DataContract]
    public class Admin_GetAuthenticationModuleConfigurationProperties : IRequiresDvSession
    {
        /// <summary>
        /// If 0, the configuration property list for creating a new instance with AuthenticationModuleClass is returned
        /// If !=0, the specific configuration is returned
        /// </summary>
        [DataMember(Order = 10)]
        public int AuthenticationModuleConfigurationId { get; set; }

        /// <summary>
        /// Module class whose empty property list is returned. It is used when
        /// AuthenticationModuleConfigurationId is 0, to create a new instance.
        /// </summary>
        [DataMember(Order = 11)]
        public string AuthenticationModuleClass { get; set; }

        #region IRequiresDvSession Members
 
        /// <summary>
        /// Identifies the session to work with.
        /// You get this guid from <see cref="logon"/>
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        #endregion
    }

    /// <summary>
    /// Response to Admin_GetAuthenticationModuleConfigurationProperties. ConfigurationPropertyList
    /// can be edited and sent back through Admin_SetAuthenticationModule.
    /// </summary>
    [DataContract]
    public class Admin_GetAuthenticationModuleConfigurationPropertiesResponse : IHasResponseStatus
    {
        /// <summary>
        /// ConfigurationProperties
        /// </summary>
        [DataMember(Order = 10)]
        public IList<AuthenticationModuleConfigurationValue> ConfigurationPropertyList { get; set; }
        
        /// <summary>
        /// true if the module supports user-management
        /// </summary>
        [DataMember(Order=11)]
        public bool SupportsUsermanagement { get; set; }

        #region IHasResponseStatus Members

        /// <summary>
        /// If there was an exception during the excution of
        /// the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion
    }
}
