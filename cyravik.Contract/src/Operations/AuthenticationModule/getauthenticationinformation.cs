using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;

namespace cyravik.Contract.Operations.AuthenticationModule
{
    /// <summary>
    /// Retrieves all fields needed for a logon for the authenticationmodul
    /// defined by its configurationid
    /// </summary>
    [Description("Retrieves all fields needed for a logon for the authenticationmodul defined by its configurationid")]
    [Route("/getauthenticationinformation", Verbs="GET,POST")]
    [DataContract]
    public class GetAuthenticationInformation
    {
        /// <summary>
        /// <see cref="cyravik.Contract.Dto.dtoAuthenticationmoduleconfiguration.AuthenticationModuleConfigurationId"/>
        /// </summary>
        [DataMember(Order = 10)]
        public int AuthenticationModuleConfigurationId { get; set; }

        /// <summary>
        /// <see cref="cyravik.Contract.Dto.dtoClienttype.ClientType"/>
        /// </summary>
        [DataMember(Order = 11)]
        public int ClientType { get; set; }

        /// <summary>
        /// An optional phase of the authentication
        /// See <see cref="AuthenticationInformation.ExternalLoginPhase.LoginRedirect"/>
        /// See <see cref="AuthenticationInformation.ExternalLoginPhase.LoginReceiveHandler"/>
        /// </summary>
        [DataMember(Order = 12)]
        public int ExternalLoginPhase { get; set; }

        /// <summary>
        /// Parameter maybe send from <see cref="AuthenticationInformation.ExternalLoginPhase.LoginRedirect"/> to
        /// <see cref="AuthenticationInformation.ExternalLoginPhase.LoginReceiveHandler"/>
        /// </summary>
        [DataMember(Order = 13)]
        public System.Guid ExternalLoginContext { get; set; }
    }

    /// <summary>
    ///     The logon information of the authentication module
    /// </summary>
    [DataContract]
    public class GetAuthenticationInformationResponse : IHasResponseStatus
    {
        /// <summary>
        /// Fields needed for a logon with the authentication module
        /// </summary>
        [DataMember(Order = 10)]
        public AuthenticationInformation AuthenticationInformation { get; set; }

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
