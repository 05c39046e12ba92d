/*
 * ServiceStack request and response pair for the admin_getauthenticationusermanagementtree route,
 * which accepts GET or POST. The request names an authentication configuration and a Root integer.
 * The response returns dtoObjectsBase entries alongside ResponseStatus, which ServiceStack fills
 * with error details when the service throws.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Plugins.AuthenticationModulePlugin {
    [Description("Retrieves all groups and users which are assigned to the given authentication configurationid")]
    [DataContract]
    [Route("/admin_getauthenticationusermanagementtree", Verbs = "GET,POST")]
    public class Admin_GetAuthenticationUsermanagementTree : IRequiresDvSession {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public int AuthenticationConfigurationId { get; set; }

        /// <summary>
        /// Root is a plain int, so a request that omits it deserializes with 0.
        /// </summary>
        [DataMember(Order = 11)]
        public int Root { get; set; }
    }

    [DataContract]
    public class Admin_GetAuthenticationUsermanagementTreeResponse : IHasResponseStatus {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 10)]
        public IList<dtoObjectsBase> ResultList { get; set; }
    }
}
