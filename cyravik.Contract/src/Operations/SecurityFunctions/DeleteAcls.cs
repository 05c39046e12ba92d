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
    // OPERATION: delete one or more ACL input entries
    //
    
    [DataContract]
    [Description("Deletes the specified ACL entries")]
    [Route("/deleteacls", "POST")]
    public class DeleteAcls : IRequiresDvSession
    {
        //
        // REQUIRED PARAMETERS
        //
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }


        //
        // REQUIRED PARAMETERS
        //

        // A list of identifiers for ACL input entries
        [DataMember(Order = 10)]
        public List<int> SecurityIdList { get; set; }
    }

    /// <summary>
    /// Carries only the status; the deleted ids are not echoed back.
    /// </summary>
    [DataContract]
    public class DeleteAclsResponse : IHasResponseStatus
    {
        /// <summary>
        /// Order 1 keeps ResponseStatus first in the wire order.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
