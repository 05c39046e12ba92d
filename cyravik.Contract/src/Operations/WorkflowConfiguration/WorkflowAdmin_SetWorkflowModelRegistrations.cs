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
    /// Creates or updates registrations. The route is under /admin_ rather than /workflowadmin_,
    /// and clients must use it exactly as it is written.
    /// </summary>
    [DataContract]
    [Description("Creates or modifies workflow model registration records (these allow users/roles/groups to start workflows for defined object types)")]
    [Route("/admin_setworkflowmodelregistrations", Verbs = "POST")]
    public class WorkflowAdmin_SetWorkflowModelRegistrations : IRequiresDvSession
    {
        /// <summary>
        /// These records link models to users, groups or roles and to object types.
        /// </summary>
        [DataMember(Order = 10)]
        public List<cyravik.Contract.Dto.dtoWorkflowmodelregistration> WorkflowModelRegistrations { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    /// <summary>
    /// Returns the registrations as they stand after the write.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_SetWorkflowModelRegistrationsResponse : IHasResponseStatus
    {
        /// <summary>
        /// Clients can read stored IDs for newly created records from this list.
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
