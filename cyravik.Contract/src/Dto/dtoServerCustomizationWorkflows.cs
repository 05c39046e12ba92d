using cyravik.Contract.WorkflowModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Workflows to upload from the server settings.
    /// </summary>
    public class dtoServerCustomizationWorkflows
    {
        /// <summary>
        /// Workflow model entry
        /// </summary>
        [DataMember(Order = 31)]
        public dtoWorkflowmodel WorkflowModel { get; set; }

        /// <summary>
        /// Workflow template with all the defined tasks and parameters
        /// </summary>
        [DataMember(Order = 32)]
        public WorkflowTemplate WorkflowTemplate { get; set; }
    }
}
