/*
 * Request and response contract for listing stored workflow model entries. The request offers
 * filters by model GUID, name and id, plus an enabled-only switch. The response returns a
 * dtoWorkflowmodel list without paging members.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.WorkflowConfiguration
{
    [Description("Retrieves stored WorkflowModel objects (will not return workflow definition, entry only)")]
    [Route("/getworkflowmodelentries", "GET,POST")]
    [DataContract]
    public class GetWorkflowModelEntries : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// A string, not a Guid, so it is null when omitted rather than an empty Guid.
        /// </summary>
        [DataMember(Order = 10)]
        public string FilterByWorkflowModelGuid { get; set; }

        [DataMember(Order = 11)]
        public string FilterByWorkflowModelName { get; set; }

        /// <summary>
        /// An int, so an omitted filter arrives as 0.
        /// </summary>
        [DataMember(Order = 12)]
        public int FilterByWorkflowModelId { get; set; }

        /// <summary>
        /// Defaults to false when omitted.
        /// </summary>
        [DataMember(Order = 13)]
        public bool EnabledRecordsOnly { get; set; }
    }

    [DataContract]
    public class GetWorkflowModelEntriesResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 10)]
        public IList<dtoWorkflowmodel> ResultList { get; set; }
    }
}
