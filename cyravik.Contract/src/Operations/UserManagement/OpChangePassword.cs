/*
 * Describes a password change. Unlike the requests here that carry a SessionGuid, it implements no
 * session interface. Instead the user is named by SystemReferenceId and UserName, alongside the
 * old and new password, session type and authentication module settings. The response returns a
 * dtoUsersessions, a download identifier and token, and the status.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Plugins;
using ServiceStack;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.UserManagement
{
    [Description("Changes the password of an internal user. After a successful change, a new session is established.")]
    [Route("/changepassword", Verbs = "POST")]
    [DataContract]
    public class ChangePassword
    {
        [DataMember(Order = 10)]
        public int SystemReferenceId { get; set; }

        [DataMember(Order = 11)]
        public string UserName { get; set; }

        [DataMember(Order = 12)]
        public string OldUserPassword { get; set; }

        [DataMember(Order = 13)]
        public string NewUserPassword { get; set; }

        /// <summary>
        /// SessionType and AuthenticationModuleConfigurationId are plain ints, so omitted values
        /// arrive as 0.
        /// </summary>
        [DataMember(Order = 14)]
        public int SessionType { get; set; }

        [DataMember(Order = 15)]
        public int AuthenticationModuleConfigurationId { get; set; }

        /// <summary>
        /// A list of AuthenticationModulePlugin.AuthenticationInformationValue items; it is null
        /// when the client omits it.
        /// </summary>
        [DataMember(Order = 16)]
        public IList<Plugins.AuthenticationModulePlugin.AuthenticationInformationValue> AuthenticationInformation { get; set; }

        [DataMember(Order = 17)]
        public string UiCulture { get; set; }

        /// <summary>
        /// Sent in the request and returned in the response at Order 20, next to a token at Order
        /// 21.
        /// </summary>
        [DataMember(Order = 21)]
        public string DownloadDocumentIdentifier { get; set; }
    }

    [DataContract]
    public class ChangePasswordResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public dtoUsersessions Usersession { get; set; }

        [DataMember(Order = 20)]
        public string DownloadDocumentIdentifier { get; set; }

        [DataMember(Order = 21)]
        public string DownloadDocumentToken { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
