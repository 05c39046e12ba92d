using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.WorkflowConfiguration
{
    /// <summary>
    /// Deletes registration records by ID. The route accepts POST only, so this delete cannot be
    /// reached through GET.
    /// </summary>
    [DataContract]
    [Description("Deletes registrations of workflow models to user/group/role and object type")]
    [Route("/workflowadmin_deleteworkflowmodelregistrations", Verbs = "POST")]
    public class WorkflowAdmin_DeleteWorkflowModelRegistrations : IRequiresDvSession
    {
        /// <summary>
        /// Both a null list and an empty list leave the server without any IDs to remove.
        /// </summary>
        [DataMember(Order = 10)]
        public List<Int32> WorkflowModelRegistrationIds { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    /// <summary>
    /// Carries only status. Success is shown by a ResponseStatus with no error.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_DeleteWorkflowModelRegistrationsResponse : IHasResponseStatus
    {
        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
