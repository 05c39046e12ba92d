/*
 * Deletes access rules by integer id through POST to /localadmin_deleteaccessrules. Assignment
 * deletion sends whole dtoGroupsandrules objects; this call sends only the ids in ConstrIds.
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
    // OPERATION: delete one or more accessrules and their assignments
    //
    
    [DataContract]
    [Description("Deletes access rules and their details")]
    [Route("/localadmin_deleteaccessrules", "POST")]
    public class LocalAdmin_DeleteAccessRules : IRequiresDvSession
    {
        //
        // REQUIRED PARAMETERS
        //
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        // List of access rules to be deleted
        [DataMember(Order = 10)]
        public List<int> ConstrIds { get; set; }
    }

    /// <summary>
    /// Only ResponseStatus comes back. To see which rules remain, query again with
    /// LocalAdmin_GetAccessRules.
    /// </summary>
    [DataContract]
    public class LocalAdmin_DeleteAccessRulesResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
