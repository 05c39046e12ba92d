/*
 * Request and response contract for fetching one task so a user can work on it. The request names
 * only a session and a task id. The response bundles the task's property grid, the dtoTask record,
 * related dtoObjectsBase entries and a previous checkout element. The TaskProperties returned here
 * have the same type that CompleteTask sends back.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.Workflow
{
    [Description("Retrieves a task, usually to allow a user to complete it")]
    [Route("/gettask", "GET,POST")]
    [DataContract]
    public class GetTask : IRequiresDvSession
    {
        /// <summary>
        /// Required by IRequiresDvSession, as on every request in these files.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [Description("Task id of the task to be retrieved. Server will check that task is open for completion, and that either user is assigned to this task, or user is member of the workflow admin role.")]
        [DataMember(Order = 10)]
        public int Taskid { get; set; }
    }

    [DataContract]
    public class GetTaskResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [Description("Task details in form of a property grid. When completing the task, property grid values need to be sent back and will be validated on the server.")]
        [DataMember(Order = 10)]
        public IList<dvObjectProperty> TaskProperties { get; set; }

        [DataMember(Order = 11)]
        public dtoTask TaskElement { get; set; }

        /// <summary>
        /// Same dtoObjectsBase element type as GetWorkflowsResponse.WorkflowObjects.
        /// </summary>
        [DataMember(Order = 12)]
        public IList<dtoObjectsBase> WorkflowObjects { get; set; }

        [Description("If set,")]
        [DataMember(Order = 13)]
        public dvTaskCheckoutElement PreviousTaskCheckout { get; set; }
    }
}
