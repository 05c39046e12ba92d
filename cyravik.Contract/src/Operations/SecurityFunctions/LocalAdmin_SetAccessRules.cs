/*
 * Creates or modifies access rules through POST to /localadmin_setaccessrules, sending dtoConstr
 * entries and getting a dtoConstr list back with the status. Unlike LocalAdmin_GetAccessRules and
 * LocalAdmin_SetAccessRuleAssignments, it has no dvRequestContext member.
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
    // OPERATION: create or modify an accessrule
    //

    [DataContract]
    [Description("Creates or modifies access rules")]
    [Route("/localadmin_setaccessrules", "POST")]
    public class LocalAdmin_SetAccessRules : IRequiresDvSession
    {
        //
        // REQUIRED PARAMETERS
        //
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        //
        // Access rules to be created/modified
        //
        [DataMember(Order = 10)]
        public List<dtoConstr> AccessRuleList { get; set; }
        
    }

    [DataContract]
    public class LocalAdmin_SetAccessRulesResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
        /// <summary>
        /// This has the same element type as LocalAdmin_GetAccessRulesResponse.AccessRuleList.
        /// </summary>
        [DataMember(Order = 10)] public List<dtoConstr> AccessRuleList { get; set; }
    }
}
