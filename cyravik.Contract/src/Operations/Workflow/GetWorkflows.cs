/*
 * Request and response contract for searching workflows with many combinable filters, paging and
 * sorting. Workflow-level filters cover id, object, model, creator, state, log entries, values,
 * current task, and creation and activity dates. Task-level filters cover assigned user or role,
 * resolving user and due dates, and OnlyCompletedTasks and OnlyOpenTasks narrow which tasks they
 * match. The response returns dtoWorkflow entries with related dtoObjectsBase entries, total item
 * and page counts, and the page size applied.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Workflow
{
    [Description("Retrieves records for existing workflows, stopped or running")]
    [Route("/getworkflows", "GET,POST")]
    [DataContract]
    public class GetWorkflows : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        [Description("User session used to process this request")]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// An int, so leaving it out sends 0 rather than null. The same holds for FilterByObjectId.
        /// </summary>
        [DataMember(Order = 10)]
        [Description("Filter the result set by a specific workflow ID. User either needs to be workflow admin or have full read access on the object(s) the specified workflow is running on.")]
        public int FilterByWorkflowId { get; set; }

        [DataMember(Order = 11)]
        [Description("Retrieve workflows that are running on the specified object ID. User either needs to be workflow admin or have full read access on the object specified here.")]
        public int FilterByObjectId { get; set; }

        /// <summary>
        /// A separate bool from OnlyCompletedWorkflows. Both default to false when omitted.
        /// </summary>
        [DataMember(Order = 12)]
        [Description("If true, only currently running workflows will be returned. Otherwise all workflows matching the filter criteria will be returned.")]
        public bool OnlyRunningWorkflows { get; set; }

        [DataMember(Order = 19)]
        [Description("If true, only currently completed(=stopped) workflows will be returned.")]
        public bool OnlyCompletedWorkflows { get; set; }

        /// <summary>
        /// Like every List filter here, it has no initializer and is null when the client omits it.
        /// </summary>
        [DataMember(Order = 13)]
        [Description("If a list is provided, result list will be filtered by workflow model ID.")]
        public List<int> FilterByWorkflowModelId { get; set; }

        [DataMember(Order = 14)]
        [Description("If a list is provided, result will be filtered so only those workflows with given users/groups assigned to tasks will be returned.")]
        public List<int> FilterByAssignedUser { get; set; }

        [DataMember(Order = 15)]
        [Description("If true, the assignements by group id or workflowrole will be resolved to specific users. This enables FilterByAssignedUser to match those resolved users.")]
        public bool ResolveGroupsAndRolesForAssignedUser { get; set; }

        /// <summary>
        /// Roles are given as strings, unlike the int user and group ids in the other assignment
        /// filters.
        /// </summary>
        [DataMember(Order = 16)]
        [Description("If specified, result list will contain only workflows with tasks that are assigned to the given workflow roles.")]
        public List<string> FilterByAssignedWorkflowRole { get; set; }

        [DataMember(Order = 17)]
        [Description("If a list is provided, result will be filtered so only those workflows where given users have actually resolved a task will be returned.")]
        public List<int> FilterByResolvingUser { get; set; }

        /// <summary>
        /// Pairs with FilterByWarnEntryExists. Both are plain bools defaulting to false, so neither
        /// applies unless sent.
        /// </summary>
        [DataMember(Order = 18)]
        [Description("If set, only return workflows that have an error log entry.")]
        public bool FilterByErrorEntryExists { get; set; }

        [DataMember(Order = 19)]
        [Description("If set, only return workflows that have a warn log entry.")]
        public bool FilterByWarnEntryExists { get; set; }

        /// <summary>
        /// Holds dtoWorkflowvalue records, the type GetWorkflowValues returns.
        /// </summary>
        [DataMember(Order = 20)]
        [Description("Returns only workflows that match the searched workflow values with key item and or value.Doesn't search for sub strings with like.")]
        public IList<dtoWorkflowvalue> FilterByWorkflowValues { get; set; }

        /// <summary>
        /// If specified, task filter (FilterByAssignedUser, FilterByAssignedWorkflowRole or FilterByResolvingUser and TaskDueDateFrom/To) will only match
        /// tasks that are completed (as opposed to all tasks or open tasks).
        /// </summary>
        [DataMember(Order = 21)]
        [Description("If specified, task filter (FilterByAssignedUser, FilterByAssignedWorkflowRole or FilterByResolvingUser and TaskDueDateFrom/To) will only match tasks that are completed.")]
        public bool OnlyCompletedTasks { get; set; }

        /// <summary>
        /// If specified, task filter (FilterByAssignedUser, FilterByAssignedWorkflowRole or FilterByResolvingUser and TaskDueDateFrom/To) will only match
        /// tasks that are NOT completed (as opposed to all tasks or completed tasks).
        /// </summary>
        [DataMember(Order = 22)]
        [Description("If specified, task filter (FilterByAssignedUser, FilterByAssignedWorkflowRole or FilterByResolvingUser and TaskDueDateFrom/To) will only match tasks that are NOT completed.")]
        public bool OnlyOpenTasks { get; set; }

        /// <summary>
        /// FilterByLastActivityUser and FilterByCreatedUser take int user ids, like
        /// FilterByAssignedUser and FilterByResolvingUser.
        /// </summary>
        [DataMember(Order = 23)]
        [Description("If a list is provided, result will be filtered by the last active user that completed the task.")]
        public List<int> FilterByLastActivityUser { get; set; }

        [DataMember(Order = 24)]
        [Description("If a list is provided, result will be filtered by the user who started the workflow.")]
        public List<int> FilterByCreatedUser { get; set; }

        /// <summary>
        /// The only single-string filter on this request. It is null when omitted.
        /// </summary>
        [DataMember(Order = 25)]
        [Description("If a string is provided, result will be filtered by taskdisplayname containing the string")]
        public string FilterByCurrentTask { get; set; }

        /// <summary>
        /// Non-nullable, so omitting it sends DateTime.MinValue instead of null, unlike the
        /// nullable due-date and last-activity bounds below.
        /// </summary>
        [DataMember(Order = 101)]
        [Description("Filter the result set by creation date of workflow (start date)")]
        public DateTime CreatedDateFrom { get; set; }

        /// <summary>
        /// Orders 101 to 106 place all date filters after the other filters in the serialized
        /// member order.
        /// </summary>
        [DataMember(Order = 102)]
        [Description("Filter the result set by creation date of workflow (end date)")]
        public DateTime CreatedDateTo { get; set; }

        /// <summary>
        /// Nullable, so each side of the due-date window can be left null independently of the
        /// other.
        /// </summary>
        [DataMember(Order = 103)]
        [Description("If specified, task filter will allow only tasks from due date period given via TaskDueDateFrom and TaskDueDateTo.")]
        public DateTime? TaskDueDateFrom { get; set; }

        [DataMember(Order = 104)]
        [Description("If specified, task filter will allow only tasks from due date period given via TaskDueDateFrom and TaskDueDateTo.")]
        public DateTime? TaskDueDateTo { get; set; }

        /// <summary>
        /// Uses the same nullable pattern as the due-date bounds, applied to last activity.
        /// </summary>
        [DataMember(Order = 105)]
        [Description("If specified, workflow filter will allow only tasks from last activity date period given via LastActivityDateFrom and LastActivityDateTo.")]
        public DateTime? LastActivityDateFrom { get; set; }

        [DataMember(Order = 106)]
        [Description("If specified, workflow filter will allow only tasks from last activity date period given via LastActivityDateFrom and LastActivityDateTo.")]
        public DateTime? LastActivityDateTo { get; set; }

        /// <summary>
        /// Example under the stated rule: with PageSize 50 and 120 matches, pages 0 to 2 exist, so
        /// PageNumber 5 returns the first 50 workflows.
        /// </summary>
        [DataMember(Order = 201)]
        [Description("If the total number of items exceeds PageSize, retrieve the page specified here. If this page doesn't exist, retrieve page 0 (first page) with a max of PageSize elements.")]
        public int PageNumber { get; set; }

        /// <summary>
        /// Example under the stated range: PageSize 0 or 5000 is served as 200 and reported back in
        /// the response's PageSize, while 1000 is kept as is.
        /// </summary>
        [DataMember(Order = 202)]
        [Description("Specify the number of items that are retrieved per operation. PageSize needs to be between 1 and 1000 (including), or 200 will be assumed")]
        public int PageSize { get; set; }

        /// <summary>
        /// Sorts use dvWorkflowSort, while GetTasks sorts with dvTaskSort.
        /// </summary>
        [DataMember(Order = 203)]
        [Description("Sort condition(s) for the result set")]
        public List<dvWorkflowSort> ResultSortConditions { get; set; }
    }

    [DataContract]
    public class GetWorkflowsResponse : IHasResponseStatus
    {
        /// <summary>
        /// Its Description is empty. Through IHasResponseStatus it carries error details, as in the
        /// other responses.
        /// </summary>
        [DataMember(Order = 1)]
        [Description("")]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 10)]
        [Description("List of workflows")]
        public IList<dtoWorkflow> ResultList { get; set; }

        /// <summary>
        /// Same dtoObjectsBase type GetTaskResponse returns for a task.
        /// </summary>
        [DataMember(Order = 11)]
        [Description("List of workflowsobjects")]
        public IList<dtoObjectsBase> WorkflowObjects { get; set; }

        [DataMember(Order = 201)]
        [Description("Total number of workflows retrieved")]
        public int TotalItemCount { get; set; }

        [DataMember(Order = 202)]
        [Description("Total number of list pages in relation to PageSize")]
        public int TotalPageCount { get; set; }

        /// <summary>
        /// Can differ from the request's PageSize when that value falls outside 1 to 1000.
        /// </summary>
        [DataMember(Order = 203)]
        [Description("Resulting/actual PageSize for this operation. See PageSize on request object")]
        public int PageSize { get; set; }
    }
}
