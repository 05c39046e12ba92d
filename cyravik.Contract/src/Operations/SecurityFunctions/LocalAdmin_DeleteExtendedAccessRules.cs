/*
 * Declares the wire contracts for three extended-access-rule operations: delete, get and set. Each
 * operation is a request DTO that ServiceStack binds to a route and verb, paired with a response
 * DTO. Every request implements IRequiresDvSession and carries SessionGuid at Order 1. Every
 * response exposes ResponseStatus through IHasResponseStatus, which ServiceStack fills with error
 * details when a call throws. The DataMember Order values, not the order of declaration, fix the
 * sequence in which members are serialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;
using System.Runtime.Serialization;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.SecurityFunctions
{
    #region doc
    /// <summary>
    /// Class containing the request fields for
    /// <see cref="Logic.Operations.SecurityFunctions.LocalAdminOperation.DeleteExtendedAccessRules"/>
    /// </summary>
    #endregion doc
    [DataContract]
    [Description("Deletes extended access rules")]
    [Route("/localadmin_deleteextendedaccessrules", Verbs = "POST")]
    public class LocalAdmin_DeleteExtendedAccessRules : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// ConstrIds names the rules to remove by id. A null list and an empty list stay distinct
        /// on the wire. The contract puts no bound or uniqueness rule on the entries, so duplicates
        /// arrive exactly as sent.
        /// </summary>
        [DataMember(Order = 10)]
        public List<int> ConstrIds { get; set; }
    }

    #region doc
    /// <summary>
    /// Class containing the response fields for
    /// <see cref="Logic.Operations.SecurityFunctions.LocalAdminOperation.DeleteExtendedAccessRules"/>
    /// </summary>
    #endregion doc
    [DataContract]
    public class LocalAdmin_DeleteExtendedAccessRulesResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    #region doc
    /// <summary>
    /// Class containing the request fields for
    /// <see cref="Logic.Operations.SecurityFunctions.LocalAdminOperation.GetExtendedAccessRules"/>
    /// </summary>
    #endregion doc
    [DataContract]
    [Description("Retrieves extended access rules by various filter criteria")]
    [Route("/localadmin_getextendedaccessrules", Verbs = "GET,POST")]
    public class LocalAdmin_GetExtendedAccessRules : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// Both int filters take the value 0 when a client leaves them out, so from this contract
        /// alone a handler cannot tell an omitted filter from an explicit 0.
        /// </summary>
        [DataMember(Order = 10)]
        public int FilterByUserOrGroupId { get; set; }
        [DataMember(Order = 11)]
        public bool RetrieveRuleDetails { get; set; }
        [DataMember(Order = 12)]
        public int FilterByConstrId { get; set; }
        /// <summary>
        /// Orders 10 to 13 interleave the two filters with the two independent flags, and that is
        /// the sequence the serializer writes them in.
        /// </summary>
        [DataMember(Order = 13)]
        public bool RetrieveRuleList { get; set; }
    }

    #region doc
    /// <summary>
    /// Class containing the response fields for
    /// <see cref="Logic.Operations.SecurityFunctions.LocalAdminOperation.GetExtendedAccessRules"/>
    /// </summary>
    #endregion doc
    [DataContract]
    public class LocalAdmin_GetExtendedAccessRulesResponse : IHasResponseStatus
    {
        /// <summary>
        /// The dictionary is keyed by an int per user or group. With JSON serialization those int
        /// keys are written as property-name strings.
        /// </summary>
        [DataMember(Order = 10)]
        public IDictionary<int, IList<dvExtendedRule>> RulesByUserOrGroup { get; set; }
        [DataMember(Order = 20)]
        public IDictionary<int, int> RuleCountByUserOrGroup { get; set; }
        
        /// <summary>
        /// ResponseStatus is declared after both dictionaries but has Order 1, so it is serialized
        /// ahead of them.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    #region doc
    /// <summary>
    /// Class containing the request fields for
    /// <see cref="Logic.Operations.SecurityFunctions.LocalAdminOperation.SetExtendedAccessRule"/>
    /// </summary>
    #endregion doc
    [DataContract]
    [Description("Creates or modifies a extended access rule")]
    [Route("/localadmin_setextendedaccessrule", Verbs = "POST")]
    public class LocalAdmin_SetExtendedAccessRule : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// A call carries exactly one dvExtendedRule. That is the same type held in the lists of
        /// the Get response, so a rule read from there already has the shape this member expects.
        /// </summary>
        [DataMember(Order = 10)]
        public dvExtendedRule ExtendedRule { get; set; }
    }

    #region doc
    /// <summary>
    /// Class containing the response fields for
    /// <see cref="Logic.Operations.SecurityFunctions.LocalAdminOperation.SetExtendedAccessRule"/>
    /// </summary>
    #endregion doc
    [DataContract]
    public class LocalAdmin_SetExtendedAccessRuleResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
