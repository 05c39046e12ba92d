using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;

namespace cyravik.Contract.Operations.AuthenticationModule
{
    /// <summary>
    ///     Deletes an instance of an authentication module with the given
    ///     AuthenticationModuleConfigurationId and unloads it.
    /// </summary>
    [Description(
        "Deletes an instance of an authentication module with the given AuthenticationModuleConfigurationId and unloads it")]
    [Route("/admin_deleteauthenticationmodule", Verbs = "POST")]
    [DataContract]
    public class Admin_DeleteAuthenticationModule : IRequiresDvSession
    {
        /// <summary>
        ///     <see cref="dtoAuthenticationmoduleconfiguration.AuthenticationModuleConfigurationId" />
        /// </summary>
        [DataMember(Order = 10)]
        public List<int> AuthenticationModuleConfigurationId { get; set; }

        #region IRequiresDvSession Members

        /// <summary>
        ///     Identifies the session to work with.
        ///     You get this guid from <see cref="logon" />
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        #endregion
    }

    /// <summary>
    /// Response to Admin_DeleteAuthenticationModule. It carries no data; errors in deleting or
    /// unloading the listed module instances come back only through ResponseStatus.
    /// </summary>
    [DataContract]
    public class Admin_DeleteAuthenticationModuleResponse : IHasResponseStatus
    {
        #region IHasResponseStatus Members

        /// <summary>
        ///     If there was an exception during the excution of
        ///     the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion
    }
}
