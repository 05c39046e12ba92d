/*
 * Declares the POST request that creates or changes object type definition entries for the
 * standard fields of one object type, plus a response that returns only ResponseStatus.
 * ObjectTypeId chooses the object type, and a list of definition ids chooses the entries to merge.
 */
namespace cyravik.Contract.Operations.Configuration
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using cyravik.Contract;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System;
    
    
    [Description("Creates or modifies object type definition entries for standard fields")]
    [Route("/admin_setcustomizedstandardfields", "POST")]
    [DataContract()]
    public class Admin_SetCustomizedStandardFields : IRequiresDvSession
    {
        
        [DataMember(Order=10)]
        public int ObjectTypeId { get; set; }
        
        /// <summary>
        /// This is null when omitted, which is distinct from an empty list.
        /// </summary>
        [DataMember(Order=11)]
        public List<int> ObjectTypeDefinitionIdsToMerge { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class Admin_SetCustomizedStandardFieldsResponse : IHasResponseStatus
    {
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
