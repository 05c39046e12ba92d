/*
 * Declares the request for the list of field types and its response of dtoFieldtypes entries. The
 * request takes only a session guid and accepts GET or POST, and the outcome of the call is
 * reported in ResponseStatus alongside the list.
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
    
    
    [Description("Retrieves the different field types (maps to Fieldtype in dtoObjecttypedefinition)")]
    [Route("/getfieldtypes", "GET,POST")]
    [DataContract()]
    public class GetFieldTypes : IRequiresDvSession
    {
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class GetFieldTypesResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public IList<dtoFieldtypes> FieldTypesList { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
