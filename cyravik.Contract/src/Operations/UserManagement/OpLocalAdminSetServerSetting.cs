/*
 * Describes storing one dtoServersettings record. Besides the session guid, the request carries a
 * dvRequestContext through ISupportsDvRequestContext, the only request in these files that
 * implements that interface. The response holds status only.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.UserManagement
{
    [Description("Stores a server setting for the logged in user")]
    [Route("/localadmin_setserversetting", Verbs = "POST")]
    [DataContract]
    public class LocalAdmin_SetServerSetting : IRequiresDvSession, ISupportsDvRequestContext
    {
        [DataMember(Order = 10)]
        public dtoServersettings ServerSetting { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// Order 2 places the context right after the session guid.
        /// </summary>
        [DataMember(Order = 2)]
        public dvRequestContext Context { get; set; }
    }

    [DataContract]
    public class LocalAdmin_SetServerSettingResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
