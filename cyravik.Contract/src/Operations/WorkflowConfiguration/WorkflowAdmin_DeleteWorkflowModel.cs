using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.WorkflowConfiguration
{
    /// <summary>
    /// Deletes one model. According to the description, this is refused while running workflows use
    /// the model.
    /// </summary>
    [DataContract]
    [Description("Deletes an existing workflow model given that it is not used in running workflows")]
    [Route("/workflowadmin_deleteworkflowmodel", Verbs = "POST")]
    public class WorkflowAdmin_DeleteWorkflowModel : IRequiresDvSession
    {
        /// <summary>
        /// Defaults to 0 when it is omitted.
        /// </summary>
        [DataMember(Order = 10)]
        public int WorkflowModelId { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    /// <summary>
    /// Carries only status. A refusal is reported through ResponseStatus.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_DeleteWorkflowModelResponse : IHasResponseStatus
    {
        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
