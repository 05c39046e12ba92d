/*
 * Defines the POST or GET /getusers request, which sends only the session GUID. Its response
 * returns a list of dtoUserAccount entries alongside ResponseStatus.
 */
using ServiceStack;
using System;
using System.Collections.Generic;
using cyravik.AdminContract.Interfaces;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using cyravik.Contract.Interfaces;
using System.ComponentModel;

namespace cyravik.AdminContract.Operations.UserManagement
{
    [Description("Retrieves the list of users and active sessions")]
    [Route("/getusers", "POST,GET")]
    [DataContract]
    public class GetUsers : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetUsersResponse : IHasResponseStatus
    {
        /// <summary>
        /// May be null when the service leaves it unset, so a client should not assume an empty
        /// list.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoUserAccount> UserList { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
