/*
 * Reads access-rule assignments through /localadmin_getaccessruleassignments with GET or POST.
 * Besides the session, the request implements ISupportsDvRequestContext and carries a
 * dvRequestContext at Order 2. Three integer filters follow at Orders 10 to 12. The response
 * returns the assignments as dtoGroupsandrules, the type the set and delete assignment operations
 * also take.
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
    // OPERATION: Get accessrule assignments
    //

    [DataContract]
    [Description("Retrieves assignments of access rules to users and groups")]
    [Route("/localadmin_getaccessruleassignments", "GET,POST")]
    public class LocalAdmin_GetAccessRuleAssignments : IRequiresDvSession, ISupportsDvRequestContext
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

        // OPTIONAL PARAMETERS
        public LocalAdmin_GetAccessRuleAssignments()
        {}

        /// <summary>
        /// The filters are ints, so any filter left out arrives as 0, not null.
        /// </summary>
        [DataMember(Order = 10)]
        public int FilterByObjectTypeId { get; set; }
        [DataMember(Order = 11)]
        public int FilterByConstrId { get; set; }
        [DataMember(Order = 12)]
        public int FilterByGroupId { get; set; }
    }

    [DataContract]
    public class LocalAdmin_GetAccessRuleAssignmentsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
        /// <summary>
        /// This has the same element type as LocalAdmin_SetAccessRuleAssignments.AssignmentList, so
        /// entries read here have the shape the set call expects.
        /// </summary>
        [DataMember(Order = 10)]
        public List<dtoGroupsandrules> AssignmentList { get; set; }
    }
}
