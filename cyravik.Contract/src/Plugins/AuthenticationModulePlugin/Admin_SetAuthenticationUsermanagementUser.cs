/*
 * POST-only ServiceStack request and response pair. The request names an authentication
 * configuration, a target group object id and a list of dvUsermanagementItem entries. The response
 * lists dtoObjectsBase objects with ResponseStatus. Verbs holds only POST, so the route matches no
 * GET request.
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
    [Description("Creates users using the given usermanagementitems and adds them to cyravik group defined by GroupObjectId")]
    [DataContract]
    [Route("/admin_setauthenticationusermanagementuser", Verbs = "POST")]
    public class Admin_SetAuthenticationUsermanagementUser : IRequiresDvSession {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public int AuthenticationConfigurationId { get; set; }

        [DataMember(Order = 11)]
        public int GroupObjectId { get; set; }

        /// <summary>
        /// A concrete List, unlike the IList in the response; it is null when the caller sends
        /// none.
        /// </summary>
        [DataMember(Order = 12)]
        public List<dvUsermanagementItem> UserInformation { get; set; }
    }

    [DataContract]
    public class Admin_SetAuthenticationUsermanagementUserResponse : IHasResponseStatus {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 10)]
        public IList<dtoObjectsBase> ResultList { get; set; }
    }
}
