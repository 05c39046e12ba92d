using System;
using System.Collections.Generic;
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
    /// Lists the action classes that can be used when building workflow models.
    /// </summary>
    [DataContract]
    [Description("Retrieves available workflow action classes")]
    [Route("/workflowadmin_getavailableworkflowactions", Verbs = "GET,POST")]
    public class WorkflowAdmin_GetAvailableWorkflowActions : IRequiresDvSession
    {
        /// <summary>
        /// An optional filter on the action name. When it is null the request carries no filter
        /// value.
        /// </summary>
        [DataMember(Order = 10)]
        public String FilterByActionName { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }

    /// <summary>
    /// Response holding the available action descriptors, or ResponseStatus when the call fails.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_GetAvailableWorkflowActionsResponse : IHasResponseStatus
    {
        /// <summary>
        /// The elements are attribute-typed descriptors, so they must stay serializable for the
        /// client to receive them.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<cyravik.Contract.WorkflowModel.WorkflowActionInfoAttribute> AvailableActionsList { get; set; }

        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
