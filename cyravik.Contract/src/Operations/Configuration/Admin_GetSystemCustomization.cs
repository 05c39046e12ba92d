/*
 * Declares the request that exports one system's customization as a dtoServerCustomization,
 * together with its response. The filter lists narrow the export by id, and the Include flags opt
 * extra sections in. The response object has the same type that the import request in this
 * namespace accepts, so an export can be passed on unchanged.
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
    
    
    [Description("Gets customization data for a system to transfer to another")]
    [Route("/admin_getsystemcustomization", "GET,POST")]
    [DataContract()]
    public class Admin_GetSystemCustomization : IRequiresDvSession
    {
        
        /// <summary>
        /// Each filter is a List&lt;int&gt;, and a filter left out of the message arrives as null,
        /// which is distinct from an empty list.
        /// </summary>
        [DataMember(Order=10)]
        public List<int> FilterByObjectTypeIds { get; set; }
        
        [DataMember(Order=11)]
        public List<int> FilterByWorkflowIds { get; set; }
        
        [DataMember(Order=12)]
        public List<int> FilterByRegisteredSystemIds { get; set; }
        
        [DataMember(Order=13)]
        public List<int> FilterAuthenticationModuleIds { get; set; }
        
        [DataMember(Order=14)]
        public List<int> FilterTwoFactorAuthenticationPluginIds { get; set; }
        
        [DataMember(Order=15)]
        public List<int> FilterLookupPluginIds { get; set; }
        
        /// <summary>
        /// Three lists share Order 15, and DataContractSerializer then orders them by name:
        /// FilterCloudServiceGatewayIds, then FilterLookupPluginIds, then FilterStampIds.
        /// </summary>
        [DataMember(Order=15)]
        public List<int> FilterStampIds { get; set; }
        
        [DataMember(Order=15)]
        public List<int> FilterCloudServiceGatewayIds { get; set; }
        
        /// <summary>
        /// The Include flags default to false when omitted, so each extra section has to be
        /// requested explicitly.
        /// </summary>
        [DataMember(Order=20)]
        public bool IncludeStandardAccessRules { get; set; }
        
        [DataMember(Order=21)]
        public bool IncludeExtendedAccessRules { get; set; }

        [DataMember(Order=25)]
        public bool IncludeRegisteredSystems { get; set; }

        [DataMember(Order=28)]
        public bool IncludeWorkflowRoles { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class Admin_GetSystemCustomizationResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public dtoServerCustomization ServerCustomization { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
