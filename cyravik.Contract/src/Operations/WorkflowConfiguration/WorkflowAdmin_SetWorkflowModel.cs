using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.WorkflowModel;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.WorkflowConfiguration
{
    /// <summary>
    /// Creates or modifies a model. It takes both the stored entry and its template definition.
    /// </summary>
    [DataContract]
    [Description("Creates or modifies workflow models")]
    [Route("/workflowadmin_setworkflowmodel", Verbs = "POST")]
    public class WorkflowAdmin_SetWorkflowModel : IRequiresDvSession
    {
        /// <summary>
        /// The entry record for the model, such as its identifying data.
        /// </summary>
        [DataMember(Order = 10)]
        public cyravik.Contract.Dto.dtoWorkflowmodel WorkflowModelEntry { get; set; }

        /// <summary>
        /// The workflow definition saved together with the entry.
        /// </summary>
        [DataMember(Order = 11)]
        public cyravik.Contract.WorkflowModel.WorkflowTemplate WorkflowModel { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    /// <summary>
    /// Returns the entry as it was stored.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_SetWorkflowModelResponse : IHasResponseStatus
    {
        /// <summary>
        /// Returns the entry type, not the template, even though the property is named
        /// WorkflowModel.
        /// </summary>
        [DataMember(Order = 10)]
        public dtoWorkflowmodel WorkflowModel { get; set; }

        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
