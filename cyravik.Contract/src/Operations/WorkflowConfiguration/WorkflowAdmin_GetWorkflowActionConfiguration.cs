using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using cyravik.Contract.Interfaces;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.WorkflowConfiguration
{
    /// <summary>
    /// Request for the configuration properties of one named action class. SessionGuid carries
    /// Order 1 so it serializes ahead of the payload fields, which start at 10.
    /// </summary>
    [DataContract]
    [Description("Retrieves the list of configuration properties for a named workflow action (i.e. to create a new action of this type)")]
    [Route("/workflowadmin_getworkflowactionconfiguration", Verbs = "GET,POST")]
    public class WorkflowAdmin_GetWorkflowActionConfiguration : IRequiresDvSession
    {
        /// <summary>
        /// Used as the lookup key for the action type. The name is passed as given, with no parsing
        /// in the contract.
        /// </summary>
        [DataMember(Order = 10)]
        public String ActionClassName { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    /// <summary>
    /// The list stays null unless the service sets it. A null list is left out of the JSON body, so
    /// clients must handle a missing key.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_GetWorkflowActionConfigurationResponse : IHasResponseStatus
    {
        /// <summary>
        /// Holds one entry for each configurable property of the requested action class.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<cyravik.Contract.Common.dvObjectProperty> PropertiesList { get; set; }

        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
