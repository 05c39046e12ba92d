/*
 * Describes ending a user session that is identified by its numeric SessionId, which is separate
 * from the caller's own SessionGuid.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.UserManagement
{
    [Description("Logs out an existing user session")]
    [Route("/localadmin_userlogout", Verbs = "POST")]
    [DataContract]
    public class LocalAdmin_UserLogout : IRequiresDvSession
    {
        /// <summary>
        /// An omitted SessionId arrives as 0.
        /// </summary>
        [DataMember(Order = 10)]
        public Int32 SessionId { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class LocalAdmin_UserLogoutResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
