/*
 * Creates or changes access-rule assignments through POST to /localadmin_setaccessruleassignments.
 * The request carries the session, a dvRequestContext and a dtoGroupsandrules list. The response
 * returns another dtoGroupsandrules list next to ResponseStatus, the same type that the get and
 * delete assignment operations use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using ServiceStack;
using System.ComponentModel;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.SecurityFunctions
{
    //
    // OPERATION: create or modify an accessrule assignment
    //

    [DataContract]
    [Description("Assigns access rules to users/groups and sets the access permissions granted")]
    [Route("/localadmin_setaccessruleassignments", "POST")]
    public class LocalAdmin_SetAccessRuleAssignments : IRequiresDvSession, ISupportsDvRequestContext
    {
        //
        // REQUIRED PARAMETERS
        //
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        //
        // Request context
        //
        [DataMember(Order = 2)]
        public dvRequestContext Context { get; set; }

        // Requested ACL assignment
        [DataMember(Order = 10)]
        public List<dtoGroupsandrules> AssignmentList { get; set; }
        
    }

    [DataContract]
    public class LocalAdmin_SetAccessRuleAssignmentsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
        /// <summary>
        /// The list sits at Order 10, after the status at Order 1, matching the list's position in
        /// the request.
        /// </summary>
        [DataMember(Order = 10)] public List<dtoGroupsandrules> AssignmentList { get; set; }
    }
}
