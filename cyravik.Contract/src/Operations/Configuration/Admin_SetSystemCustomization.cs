/*
 * Declares the POST request that imports a dtoServerCustomization, such as one returned by the
 * export request in this namespace, into the system chosen by SystemReferenceId, and a status-only
 * response.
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
    
    
    [Description("Allows to import system customizations from another system")]
    [Route("/admin_setsystemcustomization", "POST")]
    [DataContract()]
    public class Admin_SetSystemCustomization : IRequiresDvSession
    {
        
        [DataMember(Order=1)]
        public dtoServerCustomization ServerCustomization { get; set; }
        
        [DataMember(Order=3)]
        public int SystemReferenceId { get; set; }
        
        /// <summary>
        /// SystemReferenceId and SessionGuid share Order 3. DataContractSerializer places equal
        /// orders alphabetically, so SessionGuid is written before SystemReferenceId.
        /// </summary>
        [DataMember(Order=3)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class Admin_SetSystemCustomizationResponse : IHasResponseStatus
    {
        
        [DataMember(Order=3)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
