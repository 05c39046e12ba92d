using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;

namespace cyravik.Contract.Operations.AuthenticationModule
{
    /// <summary>
    ///     Retrieves all possible authenticationmodules for given systemreferenceguid and clientype
    /// </summary>
    [Description("Retrieves all possible authenticationmodules for given systemreferenceguid and clientype")]
    [Route("/admin_getauthenticationmodules", Verbs="GET,POST")]
    [DataContract]
    public class Admin_GetAuthenticationModules : IRequiresDvSession
    {
        /// <summary>
        ///     <see cref="dtoRegisteredsystem.SystemReference" />
        /// </summary>
        [DataMember(Order = 10)]
        public int RegisteredSystem { get; set; }

        /// <summary>
        ///     <see cref="dtoClienttype.ClientType" />
        /// </summary>
        [DataMember(Order = 11)]
        public int ClientType { get; set; }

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
    /// Response to Admin_GetAuthenticationModules: the module configurations found for the given
    /// registered system and client type.
    /// </summary>
    [DataContract]
    public class Admin_GetAuthenticationModulesResponse : IHasResponseStatus
    {
        /// <summary>
        ///     List of dtoAuthenticationmoduleconfiguration
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoAuthenticationmoduleconfiguration> ResultList { get; set; }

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
