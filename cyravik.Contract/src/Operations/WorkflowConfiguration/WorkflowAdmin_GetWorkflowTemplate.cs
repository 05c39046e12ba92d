using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using cyravik.Contract.WorkflowModel;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.WorkflowConfiguration
{
    /// <summary>
    /// Loads the full template of one model. The ID is taken from a dtoWorkflowModel entry returned
    /// by GetWorkflowModelEntries.
    /// </summary>
    [DataContract]
    [Description("Retrieves a workflow template by ID, selected from list of dtoWorkflowModel entries")]
    [Route("/workflowadmin_getworkflowtemplate", Verbs = "GET,POST")]
    public class WorkflowAdmin_GetWorkflowTemplate : IRequiresDvSession
    {
        /// <summary>
        /// Defaults to 0 when it is omitted, because Int32 cannot be null.
        /// </summary>
        [DataMember(Order = 10)]
        public Int32 WorkflowModelId { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    /// <summary>
    /// Response carrying the template. It is null when nothing was set, and in that case it is left
    /// out of the JSON.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_GetWorkflowTemplateResponse : IHasResponseStatus
    {
        /// <summary>
        /// The full workflow definition, unlike the entry-only listing.
        /// </summary>
        [DataMember(Order = 10)]
        public WorkflowTemplate WorkflowTemplate { get; set; }

        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
