/*
 * Declares the request that refreshes an existing session, identified by SessionGuid, and the
 * response that returns that session as dtoUsersessions together with license information.
 */
namespace cyravik.Contract.Operations.UserManagement
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using cyravik.Contract;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System;
    
    
    [Description("Refreshes an active session on the server (resets timeout for session expiry)")]
    [Route("/refreshsession", "GET,POST")]
    [DataContract()]
    public class RefreshSession : IRequiresDvSession
    {
        
        /// <summary>
        /// This optional culture string is sent with the refresh and is null when left out.
        /// </summary>
        [DataMember(Order=10)]
        public string UiCulture { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class RefreshSessionResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public dtoUsersessions Usersession { get; set; }
        
        /// <summary>
        /// dvLicenseInformation is written with its full namespace because this file does not
        /// import cyravik.Contract.Common.
        /// </summary>
        [DataMember(Order=11)]
        public cyravik.Contract.Common.dvLicenseInformation License { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
