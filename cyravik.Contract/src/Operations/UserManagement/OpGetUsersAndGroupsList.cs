/*
 * Describes a query for the users and groups of a system, returned as one flat list of
 * dtoObjectsBase. Two flags choose users and groups. Other members narrow the list by system,
 * workflow role, creator, last active user, assignee or inactivity, or add an empty value or the
 * caller's own entries.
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
    [Description("Retrieves all users and/or groups of the system (e.g. to assign follow-ups)")]
    [Route("/getusersandgroupslist", Verbs = "GET,POST")]
    [DataContract]
    public class GetUsersAndGroupsList : IRequiresDvSession
    {
        /// <summary>
        /// Like every bool here, false unless sent, so each kind must be asked for explicitly.
        /// </summary>
        [DataMember(Order = 10)]
        public bool IncludeUsers { get; set; }

        [DataMember(Order = 11)]
        public bool IncludeGroups { get; set; }

        /// <summary>
        /// Separate from AlwaysIncludeOwnUserAndGroups below; both are plain flags and may be sent
        /// together.
        /// </summary>
        [DataMember(Order = 12)]
        public bool IncludeOwnUserAndGroupsOnly { get; set; }

        [DataMember(Order = 13)]
        public int FilterBySystemReferenceId { get; set; }

        [DataMember(Order = 14)]
        public bool IncludeEmptyValue { get; set; }

        /// <summary>
        /// A List&lt;string&gt; that is null when omitted; several roles can be given at once.
        /// </summary>
        [DataMember(Order = 15)]
        public List<string> FilterByWorkflowRole { get; set; }

        [DataMember(Order = 16)]
        public bool ExcludeInactiveUserAndGroups { get; set; }

        [DataMember(Order = 17)]
        public bool AlwaysIncludeOwnUserAndGroups { get; set; }

        [DataMember(Order = 18)]
        public bool FilterByWorkflowCreator { get; set; }

        [DataMember(Order = 19)]
        public bool FilterByWorkflowLastActiveUser { get; set; }

        [DataMember(Order = 20)]
        public bool FilterByWorkflowAssignee { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetUsersAndGroupsListResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dtoObjectsBase> ResultList { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
