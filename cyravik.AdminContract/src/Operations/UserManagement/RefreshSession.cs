/*
 * Defines the POST or GET /refreshsession request, which sends a UI culture string with the
 * session GUID. Its response returns a dtoUserSession alongside ResponseStatus.
 */
using ServiceStack;
using System;
using cyravik.AdminContract.Interfaces;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using System.ComponentModel;


namespace cyravik.AdminContract.Operations.UserManagement
{
    /// <summary>
    /// Refreshes an active session on the server (resets timeout for session expiry)
    /// </summary>
    [Description("Refreshes an active session on the server (resets timeout for session expiry)")]
    [Route("/refreshsession", "POST,GET")]
    [DataContract]
    public class RefreshSession : IRequiresAdminSession
    {
        /// <summary>
        /// Sent together with the session GUID; the response hands back a dtoUserSession, the same
        /// type UserLogin and ChangePassword return.
        /// </summary>
        [DataMember(Order = 10)]
        public string UiCulture { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RefreshSessionResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public dtoUserSession UserSession { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
