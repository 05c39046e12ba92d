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
    /// Lists the stored model entries without their definitions. Use GetWorkflowTemplate to fetch a
    /// definition.
    /// </summary>
    [DataContract]
    [Description("Retrieves stored WorkflowModel objects (will not return workflow definition, entry only)")]
    [Route("/workflowadmin_getworkflowmodelentries", Verbs = "GET,POST")]
    public class WorkflowAdmin_GetWorkflowModelEntries : IRequiresDvSession
    {
        /// <summary>
        /// Guid filter sent as a string. A null string means no value is sent.
        /// </summary>
        [DataMember(Order = 10)]
        public System.String FilterByWorkflowModelGuid { get; set; }

        /// <summary>
        /// Filter on the model name.
        /// </summary>
        [DataMember(Order = 11)]
        public System.String FilterByWorkflowModelName { get; set; }

        /// <summary>
        /// Int32 defaults to 0, so an omitted ID filter arrives as 0.
        /// </summary>
        [DataMember(Order = 12)]
        public System.Int32 FilterByWorkflowModelId { get; set; }

        /// <summary>
        /// Defaults to false when it is omitted.
        /// </summary>
        [DataMember(Order = 13)]
        public System.Boolean EnabledRecordsOnly { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    /// <summary>
    /// Response listing the model entries found.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_GetWorkflowModelEntriesResponse : IHasResponseStatus
    {
        /// <summary>
        /// Holds entry records only, with no workflow definitions.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoWorkflowmodel> ResultList { get; set; }

        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }
}
