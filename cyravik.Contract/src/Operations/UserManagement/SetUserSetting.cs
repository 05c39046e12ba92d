/*
 * Declares the POST request that stores one dtoUsersettings entry for the user behind the session,
 * and a status-only response, so the outcome can be read only from ResponseStatus.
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
    
    
    [Description("Stores a user setting for the logged in user")]
    [Route("/setusersetting", "POST")]
    [DataContract()]
    public class SetUserSetting : IRequiresDvSession
    {
        
        /// <summary>
        /// Each request holds a single setting, so storing several settings takes several requests.
        /// </summary>
        [DataMember(Order=10)]
        public dtoUsersettings UserSetting { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class SetUserSettingResponse : IHasResponseStatus
    {
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
