/*
 * Describes an admin call that takes a dtoRegisteredsystems record and the names of an
 * administrator group and an administrator user. It returns the stored record, the group and the
 * user as dtoObjects, and an upload guid. Two bool flags, false when omitted, ask for extra work:
 * an upload guid and access rules.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.UserManagement
{
    [Description("Creates or modifies a system/tenant on the server")]
    [Route("/admin_setregisteredsystem", Verbs = "POST")]
    [DataContract]
    public class Admin_SetRegisteredSystem : IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public dtoRegisteredsystems RegisteredSystem { get; set; }

        [DataMember(Order = 11)]
        public string AdministratorGroupName { get; set; }

        [DataMember(Order = 12)]
        public string AdministratorUserName { get; set; }

        [DataMember(Order = 13)]
        public bool RetrieveGuidForTemplateUpload { get; set; }

        [DataMember(Order = 14)]
        public bool CreateAccessRules { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class Admin_SetRegisteredSystemResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public dtoRegisteredsystems RegisteredSystem { get; set; }

        [DataMember(Order = 11)]
        public dtoObjects AdminGroup { get; set; }

        [DataMember(Order = 12)]
        public dtoObjects AdminUser { get; set; }

        /// <summary>
        /// A string rather than a Guid, so it is null whenever nothing sets it.
        /// </summary>
        [DataMember(Order = 13)]
        public string UploadGuid { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
