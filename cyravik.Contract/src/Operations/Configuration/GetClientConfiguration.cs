/*
 * Declares the request for the client-side configuration values, and the response that returns
 * them together with the service extension upload routes. The request takes only a session guid
 * and accepts GET or POST.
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
    
    
    [Description("Retrieves all configuration values relevant for the client.\r\nIncludes all ServiceExtensionUploadRoutes. \r\n            These are rows in dwadmin.configuration with application=\'Client\'.")]
    [Route("/getclientconfiguration", "GET,POST")]
    [DataContract()]
    public class GetClientConfiguration : IRequiresDvSession
    {
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class GetClientConfigurationResponse : IHasResponseStatus
    {
        
        /// <summary>
        /// This uses the same dtoConfiguration type as GetConfiguration, so code that reads either
        /// list can be shared.
        /// </summary>
        [DataMember(Order=10)]
        public IList<dtoConfiguration> ConfigurationList { get; set; }
        
        /// <summary>
        /// This is null rather than empty when the server leaves it unset.
        /// </summary>
        [DataMember(Order=11)]
        public IList<dtoServiceextensionuploadroute> ServiceExtensionUploadRoutes { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
