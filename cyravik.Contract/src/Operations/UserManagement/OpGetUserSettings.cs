/*
 * Describes reading the logged-in user's settings, optionally narrowed to one setting key. The
 * response returns a list of dtoUsersettings records and a separate dictionary that maps string
 * keys to dvRestriction values.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.UserManagement
{
    [Description("Retrieves user settings for the logged in user")]
    [Route("/getusersettings", Verbs = "GET,POST")]
    [DataContract]
    public class GetUserSettings : IRequiresDvSession
    {
        /// <summary>
        /// A string, so it stays null when the client omits it.
        /// </summary>
        [DataMember(Order = 10)]
        public String FilterBySettingKey { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetUserSettingsResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dtoUsersettings> SettingsList { get; set; }

        [DataMember(Order = 11)]
        public Dictionary<string, dvRestriction> RestrictionList { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
