/*
 * A ServiceStack request and response pair that fetches access control lists for a set of object
 * ids, routed to /getacls for GET or POST. DataContract serializers write members in DataMember
 * Order, so the session comes first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using ServiceStack;
using System.ComponentModel;
using cyravik.Contract.Interfaces;

namespace cyravik.Contract.Operations.SecurityFunctions
{
    //
    // OPERATION: Get the ACLs of objects
    //

    [DataContract]
    [Description("Retrieves the access control lists for the supplied objects")]
    [Route("/getacls", "GET,POST")]
    public class GetAcls : IRequiresDvSession
    {
        // REQUIRED PARAMETERS
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// Null when the field is left out of the request.
        /// </summary>
        [DataMember(Order = 10)]
        public List<int> ObjectIdList { get; set; }

        /// <summary>
        /// This is a bool, so a value left out arrives as false, not null.
        /// </summary>
        [DataMember(Order = 11)]
        public bool IncludeSystemAcls { get; set; }
    }

    [DataContract]
    public class GetAclsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
        
        /// <summary>
        /// This uses the same dtoAclsecurity type that SetAcls takes, so entries read here have the
        /// shape the save call expects.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoAclsecurity> AclList { get; set; }
    }
}
