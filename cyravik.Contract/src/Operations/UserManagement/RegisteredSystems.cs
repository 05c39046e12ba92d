namespace cyravik.Contract.Operations.UserManagement
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using cyravik.Contract;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System;
    
    
    /// <summary>
    /// Lists tenant systems visible to the session. The filter is a string rather than a Guid, so
    /// null or an empty value can mean no filter.
    /// </summary>
    [Description("Retrieves all registered systems on this server (=tenants/clients)")]
    [Route("/registeredsystems", "GET,POST")]
    [DataContract()]
    public class RegisteredSystems : IRequiresDvSession
    {
        /// <summary>
        /// Requests the one registered system with this guid, leave null or empty for fetching all systems the session's login token is allowed to see
        /// </summary>
        [DataMember(Order=10)]
        public string FilterByRegisteredSystemGuid { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    /// <summary>
    /// SystemsList may hold a single entry when the filter is set, or every visible system when it
    /// is not.
    /// </summary>
    [DataContract()]
    public class RegisteredSystemsResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public IList<dtoRegisteredsystems> SystemsList { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
