/*
 * Defines the ServiceStack request and response pair that deletes one object type definition,
 * chosen by its id and sent by POST. The response carries only ResponseStatus, so success or
 * failure can only be read from that status.
 */
namespace cyravik.Contract.Operations.Configuration
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using cyravik.Contract;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System;
    
    
    [Description("Deletes a user defined field")]
    [Route("/admin_deleteobjecttypedefinition", "POST")]
    [DataContract()]
    public class Admin_DeleteObjecttypedefinition : IRequiresDvSession
    {
        
        [DataMember(Order=10)]
        public int ObjectTypeDefinitionId { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class Admin_DeleteObjecttypedefinitionResponse : IHasResponseStatus
    {
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
