/*
 * Removes access-rule assignments through POST to /localadmin_deleteaccessruleassignments. Instead
 * of ids, it sends whole dtoGroupsandrules objects, the same type that the get and set assignment
 * operations return.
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
    // OPERATION: delete accessrule assignments
    //

    [DataContract]
    [Description("Deletes assignments of access rules to users/groups")]
    [Route("/localadmin_deleteaccessruleassignments", "POST")]
    public class LocalAdmin_DeleteAccessRuleAssignments : IRequiresDvSession
    {
        // REQUIRED PARAMETERS
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        // Liste der zu löschernden Assignments
        [DataMember(Order = 10)]
        public List<dtoGroupsandrules> DeletionList { get; set; }

    }

    /// <summary>
    /// Only ResponseStatus comes back, so callers learn success or failure but get no list of what
    /// was removed.
    /// </summary>
    [DataContract]
    public class LocalAdmin_DeleteAccessRuleAssignmentsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
