/*
 * Defines the POST-only /adduser request, which names a user by name and domain together with the
 * admin session GUID. Its response carries a Success flag and ResponseStatus.
 */
using ServiceStack;
using System;
using cyravik.AdminContract.Interfaces;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace cyravik.AdminContract.Operations.UserManagement
{
    [Description("Adds a new administrative (operating system) user")]
    [Route("/adduser", "POST")]
    [DataContract]
    public class AddUser : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public string UserName { get; set; }

        [DataMember(Order = 11)]
        public string UserDomain { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class AddUserResponse : IHasResponseStatus
    {
        /// <summary>
        /// A plain bool, so it reads false both when the service reports failure and when the
        /// member is absent.
        /// </summary>
        [DataMember(Order = 10)]
        public bool Success { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
