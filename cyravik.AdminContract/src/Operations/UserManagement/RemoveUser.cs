/*
 * Defines the POST-only /removeuser request, the counterpart of AddUser, with the same UserName,
 * UserDomain and session GUID members at the same orders. Its response carries a Success flag and
 * ResponseStatus.
 */
using ServiceStack;
using System;
using cyravik.AdminContract.Interfaces;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace cyravik.AdminContract.Operations.UserManagement
{
    [Description("Removes an existing administrative (operating system) user")]
    [Route("/removeuser", "POST")]
    [DataContract]
    public class RemoveUser : IRequiresAdminSession
    {
        /// <summary>
        /// Name and domain are separate strings; neither is checked here, so empty values reach the
        /// service as sent.
        /// </summary>
        [DataMember(Order = 10)]
        public string UserName { get; set; }

        [DataMember(Order = 11)]
        public string UserDomain { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RemoveUserResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public bool Success { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
