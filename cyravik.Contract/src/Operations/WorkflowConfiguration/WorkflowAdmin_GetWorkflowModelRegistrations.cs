using System;
using System.Collections.Generic;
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
    /// Reads the registrations of the given models.
    /// </summary>
    [DataContract]
    [Description("Retrieves registrations of workflow models to users/groups/roles and object types")]
    [Route("/workflowadmin_getworkflowmodelregistrations", Verbs = "GET,POST")]
    public class WorkflowAdmin_GetWorkflowModelRegistrations : IRequiresDvSession
    {
        /// <summary>
        /// A list of model IDs. A null or empty list gives no model selection.
        /// </summary>
        [DataMember(Order = 10)]
        public List<Int32> WorkflowModelIds { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    /// <summary>
    /// Registrations matching the requested models.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_GetWorkflowModelRegistrationsResponse : IHasResponseStatus
    {
        /// <summary>
        /// The list is left out of the JSON when the service never assigns it.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoWorkflowmodelregistration> ResultList { get; set; }

        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
