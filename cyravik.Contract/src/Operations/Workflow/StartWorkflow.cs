/*
 * Request and response contract for starting workflows of one model over POST. The request names
 * the model, the objects to run on, the initial values and two bool switches. The response reports
 * started and failed workflows in separate lists, so one call can succeed for some workflows and
 * fail for others.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.WorkflowModel;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.Workflow
{
    [Description("Starts a new workflow")]
    [Route("/startworkflow", "POST")]
    [DataContract]
    public class StartWorkflow : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public int WorkflowModelId { get; set; }

        /// <summary>
        /// A list, so one request can name several objects.
        /// </summary>
        [DataMember(Order = 11)]
        public IList<WorkflowObject> WorkflowObjects { get; set; }

        /// <summary>
        /// Same dvObjectProperty type as GetWorkflowStartPropertiesResponse.PropertyList.
        /// </summary>
        [DataMember(Order = 12)]
        public IList<dvObjectProperty> WorkflowValues { get; set; }

        /// <summary>
        /// Both bool switches default to false when omitted.
        /// </summary>
        [DataMember(Order = 13)]
        public bool SkipStartingWhenRunningWorkflowExists { get; set; }

        [DataMember(Order = 14)]
        public bool OneWorkflowPerObject { get; set; }
    }

    [DataContract]
    public class StartWorkflowResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [Description("This field is obsolete, please use WorkflowsStarted instead.")]
        [DataMember(Order = 10)]
        [Obsolete("Please use WorkflowsStarted instead.")]
        public dtoWorkflow Workflow { get; set; }

        [DataMember(Order = 11)]
        public IList<dtoWorkflow> WorkflowsStarted { get; set; }

        /// <summary>
        /// Failures are listed apart from WorkflowsStarted rather than only in ResponseStatus.
        /// </summary>
        [DataMember(Order = 12)]
        public IList<WorkflowFailed> WorkflowsFailed { get; set; }
    }
}
