/*
 * Declares the request that reads object type definitions, filtered by id, object type id or name,
 * and the response that lists the matches as dtoObjecttypedefinition.
 * Admin_SetObjecttypeDefinition writes the same DTO, so a list read here can be edited and sent
 * back.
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
    
    
    [Description("Retrieves object type-level defined fields (custom properties)")]
    [Route("/getobjecttypedefinition", "GET,POST")]
    [DataContract()]
    public class GetObjecttypeDefinition : IRequiresDvSession
    {
        
        /// <summary>
        /// Both int filters arrive as 0 when omitted, so the request cannot tell an omitted filter
        /// from an explicit 0.
        /// </summary>
        [DataMember(Order=10)]
        public int FilterById { get; set; }
        
        [DataMember(Order=11)]
        public int FilterByObjectTypeId { get; set; }
        
        /// <summary>
        /// This defaults to false when omitted.
        /// </summary>
        [DataMember(Order=12)]
        public bool IncludeHiddenFields { get; set; }
        
        [DataMember(Order=13)]
        public string FilterByName { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class GetObjecttypeDefinitionResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public IList<dtoObjecttypedefinition> ObjecttypedefinitionList { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
