namespace cyravik.Contract.Operations.UserManagement
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using cyravik.Contract;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System;
    
    
    /// <summary>
    /// Ends the session identified by SessionGuid. Like the other session requests it carries the
    /// guid at Order 1.
    /// </summary>
    [Description("Removes an active session from the server")]
    [Route("/userlogout", "GET,POST")]
    [DataContract()]
    public class UserLogout : IRequiresDvSession
    {
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }

        /// <summary>
        /// This is only set for the special event, where one has activated to cancel user re-activation and connected to the server, see field 'UseReactivationToken' in UserLogin
        /// </summary>
        [DataMember(Order=2)]
        public bool ClearReactivationToken { get; set; }
    }
    
    /// <summary>
    /// Success is reported separately from ResponseStatus, so a call can complete without error and
    /// still report that nothing was removed.
    /// </summary>
    [DataContract()]
    public class UserLogoutResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public bool Success { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
