using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.AuthenticationModule
{
    /// <summary>
    /// Gets a list of all avaiable authentication modules.
    /// </summary>
    [Description("Gets a list of all avaiable authentication modules")]
    [Route("/admin_getauthenticationmoduleplugins", Verbs="GET,POST")]
    [DataContract]
    public class Admin_GetAuthenticationModulePlugins : IRequiresDvSession
    {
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
    /// Response to Admin_GetAuthenticationModulePlugins. ResultList uses data member order 2,
    /// unlike the order 10 of result members elsewhere, so keep that number for compatibility.
    /// </summary>
    [DataContract]
    public class Admin_GetAuthenticationModulePluginsResponse : IHasResponseStatus
    {
        #region IHasResponseStatus Members

        /// <summary>
        /// If there was an exception during the excution of
        /// the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion
        /// <summary>
        /// List of AuthenticationModulePlugins
        /// </summary>
        [DataMember(Order = 2)]
        public List<dtoAuthenticationmoduleplugin> ResultList { get; set; }
    }
}
