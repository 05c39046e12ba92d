/*
 * Request and response contract for listing tasks with filtering, paging and sorting. The request
 * combines a user id, a date window, an object id, a filter string and optional creation-date
 * bounds. The response returns a dtoTask list plus total item and page counts.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Workflow
{
    [Description("Retrieves tasks, either to list a user's upcoming tasks or a specific workflow's details")]
    [Route("/gettasks", "GET,POST")]
    [DataContract]
    public class GetTasks : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// An int, so a client that leaves it out sends 0 rather than null.
        /// </summary>
        [DataMember(Order = 10)]
        public int UserId { get; set; }

        /// <summary>
        /// DateFrom and DateTo are non-nullable, so when omitted they arrive as DateTime.MinValue,
        /// unlike the nullable TaskDateCreatedFrom and TaskDateCreatedTo, which arrive as null.
        /// </summary>
        [DataMember(Order = 11)]
        public DateTime DateFrom { get; set; }

        [DataMember(Order = 12)]
        public DateTime DateTo { get; set; }

        /// <summary>
        /// Provide a valid object id to get all tasks for a specific object; defaults to all objects if 0
        /// </summary>
        [DataMember(Order = 13)]
        public int ObjectId { get; set; }

        [DataMember(Order = 14)]
        public string FilterString { get; set; }

        [DataMember(Order = 21)]
        public DateTime? TaskDateCreatedFrom { get; set; }

        [DataMember(Order = 22)]
        public DateTime? TaskDateCreatedTo { get; set; }

        /// <summary>
        /// Orders from 201 place the paging members after all filters, the same numbering
        /// GetWorkflows and GetWorkflowLog use.
        /// </summary>
        [DataMember(Order = 201)]
        public int PageNumber { get; set; }

        [DataMember(Order = 202)]
        public int PageSize { get; set; }

        /// <summary>
        /// Uses dvTaskSort, while GetWorkflows sorts with dvWorkflowSort.
        /// </summary>
        [DataMember(Order = 203)]
        public List<dvTaskSort> ResultSortConditions { get; set; }
    }

    [DataContract]
    public class GetTasksResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 10)]
        public IList<dtoTask> ResultList { get; set; }

        [DataMember(Order = 11)]
        public IList<string> AffectedWorkflows { get; set; }

        [DataMember(Order = 201)]
        public int TotalItemCount { get; set; }

        [DataMember(Order = 202)]
        public int TotalPageCount { get; set; }

        /// <summary>
        /// GetWorkflowsResponse describes the same member as the page size actually applied.
        /// </summary>
        [DataMember(Order = 203)]
        public int PageSize { get; set; }
    }
}
