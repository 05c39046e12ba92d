/*
 * ServiceStack request and response pair for the admin_getauthenticationusermanagementpath route,
 * which accepts GET or POST. ServiceStack matches the response class to the request by the
 * Response suffix. The request carries a session Guid, an authentication configuration id and a
 * path string. The response returns a list of dvUsermanagementItem entries next to ResponseStatus.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.AuthenticationModulePlugin {
    [Description("Retrieves all path regarding the given authentication configuration")]
    [DataContract]
    [Route("/admin_getauthenticationusermanagementpath", Verbs = "GET,POST")]
    public class Admin_GetAuthenticationUsermanagementPath : IRequiresDvSession {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public int AuthenticationConfigurationId { get; set; }

        [DataMember(Order = 11)]
        public string Path { get; set; }
    }

    [DataContract]
    public class Admin_GetAuthenticationUsermanagementPathResponse : IHasResponseStatus {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
        [DataMember(Order = 10)]
        public IList<dvUsermanagementItem> ResultList { get; set; }

    }
}
