/*
 * Declares the request for every configuration value and its response, which returns them as a
 * list of dtoConfiguration. The request holds nothing but the session guid, so it offers no
 * filter. GetClientConfiguration in this namespace returns a client-scoped list of the same item
 * type.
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
    
    
    [Description("Retrieves all configuration values (all rows from dwadmin.configuration)")]
    [Route("/getconfiguration", "GET,POST")]
    [DataContract()]
    public class GetConfiguration : IRequiresDvSession
    {
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class GetConfigurationResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public IList<dtoConfiguration> ConfigurationList { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
