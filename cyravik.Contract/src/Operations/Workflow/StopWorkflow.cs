using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.Workflow
{
    [Description("Stops a running workflow immediately")]
    [Route("/stopworkflow", "POST")]
    [DataContract]
    public class StopWorkflow : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// The caller must have created the instance or be in the workflow admin role.
        /// WorkflowsToStop replaces this single-workflow form.
        /// </summary>
        [Description("Id of the running workflow instance to be stopped. The caller of this operation needs to be owner of the specified workflow instance (the user who created it) or needs to be a member of the workflow admin role.")]
        [DataMember(Order = 10)]
        [Obsolete("Please use WorkflowsToStop instead.")]
        public int WorkflowId { get; set; }

        /// <summary>
        /// Stored in the workflow's log. It is paired with WorkflowId in the single-workflow form.
        /// </summary>
        [Description("Optional comment that describes the reason for terminating this workflow instance. It will be stored in the workflow's log.")]
        [DataMember(Order = 11)]
        [Obsolete("Please use WorkflowsToStop instead.")]
        public string TerminationComment { get; set; }

        /// <summary>
        /// Each entry names one workflow to stop, so a single request can stop several.
        /// </summary>
        [Description("List of WorkflowObjects to Stop.")]
        [DataMember(Order = 12)]
        public IList<WorkflowToStop> WorkflowsToStop { get; set; }
    }

    /// <summary>
    /// Some workflows may stop and others fail in the same call. Check both lists, not only
    /// ResponseStatus.
    /// </summary>
    [DataContract]
    public class StopWorkflowResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// List of workflow Ids that were successfully stopped now
        /// </summary>
        [DataMember(Order = 2)]
        public IList<int> WorkflowIds { get; set; }

        /// <summary>
        /// List of workflow Ids that failed to stop, e.g. because current user was not allowed to place a task resolution on a task
        /// that is assigned to certain users or user groups
        /// </summary>
        [DataMember(Order = 3)]
        public IList<WorkflowFailedToStop> WorkflowsFailedToStop { get; set; }
    }
}
