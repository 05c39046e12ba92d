/*
 * Describes listing active user sessions as dtoUsersessions, the same type that
 * ChangePasswordResponse returns. IncludeAllSystems is false unless the client sends it.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.UserManagement
{
    [Description("Retrieves all active user sessions")]
    [Route("/getactiveusersessions", Verbs = "GET,POST")]
    [DataContract]
    public class GetActiveUsersessions : IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public bool IncludeAllSystems { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetActiveUsersessionsResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public List<dtoUsersessions> Usersessions { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
