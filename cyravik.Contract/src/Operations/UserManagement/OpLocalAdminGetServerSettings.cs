/*
 * Describes reading server settings, optionally narrowed to one key. The result is a list of
 * dtoServersettings, the same record type that LocalAdmin_SetServerSetting sends.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.UserManagement
{
    [Description("Retrieves user settings for the logged in system")]
    [Route("/localadmin_getserversettings", Verbs = "GET,POST")]
    [DataContract]
    public class LocalAdmin_GetServerSettings : IRequiresDvSession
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
    public class LocalAdmin_GetServerSettingsResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dtoServersettings> SettingsList { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
