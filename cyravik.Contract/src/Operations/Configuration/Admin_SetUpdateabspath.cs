/*
 * Declares a POST request that holds only a session guid and sets the updateabspath flag for the
 * system's objects, plus a response that pairs the status with an ObjectCount.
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
    
    
    [Description("Set updateabspath=1 for all objects in the system")]
    [Route("/admin_setupdateabspath", "POST")]
    [DataContract()]
    public class Admin_SetUpdateabspath : IRequiresDvSession
    {
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class Admin_SetUpdateabspathResponse : IHasResponseStatus
    {
        
        /// <summary>
        /// This is an int, so it reads 0 both when nothing was counted and when the server never
        /// set it; check ResponseStatus first.
        /// </summary>
        [DataMember(Order=10)]
        public int ObjectCount { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
