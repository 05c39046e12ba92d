/*
 * Reads access rules through /localadmin_getaccessrules with GET or POST, narrowed by
 * FilterByObjectTypeId and FilterByConstrId. Like the assignment query, it carries a
 * dvRequestContext at Order 2. It returns dtoConstr entries, the type that
 * LocalAdmin_SetAccessRules accepts.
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
    // OPERATION: Get details of an accessrule
    //

    [DataContract]
    [Description("Retrieves access rules and their details")]
    [Route("/localadmin_getaccessrules", "GET,POST")]
    public class LocalAdmin_GetAccessRules : IRequiresDvSession, ISupportsDvRequestContext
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

        /// <summary>
        /// This constructor is empty, so Context stays null and both filters stay 0.
        /// </summary>
        public LocalAdmin_GetAccessRules()
        {
        }

        /// <summary>
        /// Both filters are ints and arrive as 0 when left out. Unlike the assignment query, there
        /// is no group filter here.
        /// </summary>
        [DataMember(Order = 10)]
        public int FilterByObjectTypeId { get; set; }

        [DataMember(Order = 11)]
        public int FilterByConstrId { get; set; }

    }
    [DataContract]
    public class LocalAdmin_GetAccessRulesResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
        [DataMember(Order = 10)]
        public List<dtoConstr> AccessRuleList { get; set; }
    }
}
