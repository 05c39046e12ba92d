/*
 * Declares the system information request and a response that carries the product name, product
 * version and status.
 */
namespace cyravik.Contract.Operations.Configuration
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using cyravik.Contract;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    
    
    [Description("Shows system and licensing information")]
    [Route("/info", "GET,POST")]
    [DataContract()]
    public class Info
    {
    }
    
    [DataContract()]
    public class InfoResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public string ProductName { get; set; }
        
        [DataMember(Order=11)]
        public string ProductVersion { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
