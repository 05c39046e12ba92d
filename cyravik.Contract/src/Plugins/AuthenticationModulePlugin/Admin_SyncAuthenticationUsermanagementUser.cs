/*
 * POST-only ServiceStack request and response pair. The request takes only a session Guid and an
 * authentication configuration id, with no group or user list. The response reports
 * SyncStartedCount next to ResponseStatus.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.AuthenticationModulePlugin {
    [Description("Creates users using the given usermanagementitems and adds them to cyravik group defined by GroupObjectId")]
    [DataContract]
    [Route("/admin_syncauthenticationusermanagementuser", Verbs = "POST")]
    public class Admin_SyncAuthenticationUsermanagementUser : IRequiresDvSession {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public int AuthenticationConfigurationId { get; set; }
    }

    [DataContract]
    public class Admin_SyncAuthenticationUsermanagementUserResponse : IHasResponseStatus {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// An int, so a response built without setting it reads 0.
        /// </summary>
        [DataMember(Order = 10)]
        public int SyncStartedCount { get; set; }
    }
}
