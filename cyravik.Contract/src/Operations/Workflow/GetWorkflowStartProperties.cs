/*
 * Request and response contract for fetching the property grid a workflow model needs before an
 * instance is started. The request names a model id. The response returns a dvObjectProperty list,
 * the same element type StartWorkflow accepts in WorkflowValues.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Workflow
{
    /// <summary>
    /// Gets the workflow start properties (PropertyGrid) for a specific workflow model ID
    /// </summary>
    [Description("Retrieves all initial properties of a workflow model that need to be set when an instance of this workflow model is started")]
    [Route("/getworkflowstartproperties", "GET,POST")]
    [DataContract]
    public class GetWorkflowStartProperties : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// The same kind of model id that StartWorkflow and GetWorkflowDiagram take.
        /// </summary>
        [DataMember(Order = 10)]
        public int WorkflowModelId { get; set; }
    }

    [DataContract]
    public class GetWorkflowStartPropertiesResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 10)]
        public IList<dvObjectProperty> PropertyList { get; set; }
    }
}
