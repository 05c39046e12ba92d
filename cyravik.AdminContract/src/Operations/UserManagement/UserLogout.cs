/*
 * Defines the POST or GET /userlogout request, whose only member is the session GUID. Its response
 * returns a Success flag, which reads false when absent, plus ResponseStatus.
 */
using ServiceStack;
using System;
using cyravik.AdminContract.Interfaces;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace cyravik.AdminContract.Operations.UserManagement
{
    [Description("Removes an active session from the server")]
    [Route("/userlogout", "POST,GET")]
    [DataContract]
    public class UserLogout : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class UserLogoutResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public bool Success { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
