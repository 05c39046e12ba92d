/*
 * Request and response contract for reading one workflow's log in pages. The request names a
 * workflow id, a list of event filters and paging values. The response returns a dtoWorkflowlog
 * list with total item and page counts and a page size.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.Workflow
{
    [Description("Gets workflow log entries for a specific workflow")]
    [Route("/getworkflowlog", "GET,POST")]
    [DataContract]
    public class GetWorkflowLog : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public int WorkflowId { get; set; }

        /// <summary>
        /// Event codes are plain ints. The list has no initializer, so it stays null when the
        /// client sends none.
        /// </summary>
        [DataMember(Order = 11)]
        public List<int> FilterEvents { get; set; }

        [DataMember(Order = 201)]
        public int PageNumber { get; set; }

        /// <summary>
        /// Paging members share Order values 201 and 202 with GetTasks and GetWorkflows.
        /// </summary>
        [DataMember(Order = 202)]
        public int PageSize { get; set; }
    }

    [DataContract]
    public class GetWorkflowLogResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 10)]
        public IList<dtoWorkflowlog> ResultList { get; set; }

        [DataMember(Order = 201)]
        public int TotalItemCount { get; set; }

        [DataMember(Order = 202)]
        public int TotalPageCount { get; set; }

        [DataMember(Order = 203)]
        public int PageSize { get; set; }
    }
}
