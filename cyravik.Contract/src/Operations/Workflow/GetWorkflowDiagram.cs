using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Workflow
{
    /// <summary>
    /// Gets the workflow diagram for a specific workflow model ID
    /// </summary>
    [Description("Retrieves a workflow diagram by ID from the current workflow template, selected from list of dtoWorkflowModel entries")]
    [Route("/getworkflowdiagram", "GET,POST")]
    [DataContract]
    public class GetWorkflowDiagram : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// Picks the model from the dtoWorkflowModel entries returned by GetWorkflowModelEntries.
        /// </summary>
        [DataMember(Order = 10)]
        public int WorkflowModelId { get; set; }

        /// <summary>
        /// User either needs to be workflow admin or have full read access on the object(s) the specified workflow is running on
        /// </summary>
        [DataMember(Order = 11)]
        public int WorkflowId { get; set; }
    }

    [DataContract]
    public class GetWorkflowDiagramResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// The full template type from the WorkflowModel namespace, so this response can be much
        /// larger than a model entry.
        /// </summary>
        [DataMember(Order = 10)]
        public WorkflowModel.WorkflowTemplate WorkflowTemplate { get; set; }

    }
}
