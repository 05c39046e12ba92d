/*
 * Declares the POST request that saves a batch of dtoObjecttypedefinition entries, and the
 * response that returns a list of them. The response class name is the request class name plus
 * Response, which ServiceStack uses to pair them, so renaming one means renaming the other.
 */
namespace cyravik.Contract.Operations.Configuration
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using cyravik.Contract;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System.Collections.Generic;
    using System;
    
    
    [Description("Creates or modifies object type-level defined fields (custom properties)")]
    [Route("/admin_setobjecttypedefinition", "POST")]
    [DataContract()]
    public class Admin_SetObjecttypeDefinition : IRequiresDvSession
    {
        
        [DataMember(Order=10)]
        public System.Collections.Generic.List<dtoObjecttypedefinition> ObjecttypedefinitionList { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class Admin_SetObjecttypeDefinitionResponse : IHasResponseStatus
    {
        
        /// <summary>
        /// Results come back in this separate list rather than by filling in the request's list.
        /// </summary>
        [DataMember(Order=10)]
        public System.Collections.Generic.IList<dtoObjecttypedefinition> ObjecttypedefinitionResultList { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
