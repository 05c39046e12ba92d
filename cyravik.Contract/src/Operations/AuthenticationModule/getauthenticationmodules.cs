using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using ServiceStack;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;

namespace cyravik.Contract.Operations.AuthenticationModule
{
    /// <summary>
    ///     Retrieves all possible authenticationmodules for given systemreferenceguid and clientype
    /// </summary>
    [Description("Retrieves all possible authenticationmodules for given systemreferenceguid and clientype")]
    [Route("/getauthenticationmodules", Verbs="GET,POST")]
    [DataContract]
    public class GetAuthenticationModules
    {
        /// <summary>
        /// optional filter `<see cref="dtoRegisteredsystem.SystemReference"/>`
        /// </summary>
        [DataMember(Order = 10)]
        public int RegisteredSystem { get; set; }

        /// <summary>
        /// filter `<see cref="dtoClienttype.ClientType"/>`
        /// </summary>
        [DataMember(Order = 11)]
        public int ClientType { get; set; }

        /// <summary>
        /// advanced paramterization of the filter `<see cref="AuthenticationModuleConfigurationFilter"/>`
        /// </summary>
        [DataMember(Order = 12)]
        public AuthenticationModuleConfigurationFilter AuthenticationConfigurationFilter { get; set; }
    }

    /// <summary>
    ///     Filtered list of aunthenticationconfigurations `<see cref="dtoAuthenticationmoduleconfiguration"/>`
    /// </summary>
    [DataContract]
    public class GetAuthenticationModulesResponse : IHasResponseStatus
    {
        /// <summary>
        /// List of accepted authenticationconfigurations `<see cref="dtoAuthenticationmoduleconfiguration"/>`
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
