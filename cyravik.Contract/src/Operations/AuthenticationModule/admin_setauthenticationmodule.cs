using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;

namespace cyravik.Contract.Operations.AuthenticationModule
{
    /// <summary>
    ///     Sets or creates a new instance of an authentication module with
    ///     the given configuration
    /// </summary>
    [Description("Sets or creates a new instance of an authentication module with the given configuration")]
    [Route("/admin_setauthenticationmodule", Verbs="POST")]
    [DataContract]
    public class Admin_SetAuthenticationModule : IRequiresDvSession
    {
        /// <summary>
        ///     The specific setting for the authenticationmodule
        /// </summary>
        [DataMember(Order = 10)]
        public dtoAuthenticationmoduleconfiguration AuthenticationModuleConfiguration { get; set; }

        /// <summary>
        ///     <see cref="AuthenticationModuleConfigurationValue" />
        /// </summary>
        [DataMember(Order = 11)]
        public IList<AuthenticationModuleConfigurationValue> ConfigurationPropertyList { get; set; }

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
    /// Response to Admin_SetAuthenticationModule. SavedConfiguration is read back from the database
    /// after saving, so it carries the id assigned to a new instance.
    /// </summary>
    [DataContract]
    public class Admin_SetAuthenticationModuleResponse : IHasResponseStatus
    {
        /// <summary>
        ///     The setting from the database after saving
        /// </summary>
        [DataMember(Order = 10)]
        public dtoAuthenticationmoduleconfiguration SavedConfiguration { get; set; }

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
