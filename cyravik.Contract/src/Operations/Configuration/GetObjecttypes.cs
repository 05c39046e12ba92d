/*
 * Declares the request that lists object types and its response of dtoObjecttypes. The request
 * combines an id filter, two name filters and four flags, and it accepts GET or POST. Over GET,
 * ServiceStack can bind these members from the query string.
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
    
    
    [Description("Retrieves object types")]
    [Route("/getobjecttypes", "GET,POST")]
    [DataContract()]
    public class GetObjecttypes : IRequiresDvSession
    {
        
        /// <summary>
        /// This arrives as 0 when omitted, which is the same value a caller would send for an
        /// explicit id of 0.
        /// </summary>
        [DataMember(Order=10)]
        public int FilterById { get; set; }
        
        [DataMember(Order=11)]
        public string FilterByName { get; set; }
        
        [DataMember(Order=12)]
        public string FilterByInternalName { get; set; }
        
        /// <summary>
        /// All four flags default to false, so each narrowing or trimming option must be switched
        /// on explicitly.
        /// </summary>
        [DataMember(Order=13)]
        public bool MyWorkspaceTypesOnly { get; set; }
        
        [DataMember(Order=14)]
        public bool FilterByAccessibilityByCurrentUser { get; set; }
        
        [DataMember(Order=15)]
        public bool IncludeHiddenTypes { get; set; }
        
        [DataMember(Order=16)]
        public bool RemoveImageData { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class GetObjecttypesResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public IList<dtoObjecttypes> ObjecttypeList { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
