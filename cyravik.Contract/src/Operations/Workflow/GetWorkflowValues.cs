/*
 * Request and response contract for reading workflow value records. The request holds only a
 * session and one workflow-id filter. The response returns a dtoWorkflowvalue list with no paging
 * members, unlike GetWorkflows and GetWorkflowLog.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.Workflow
{
    [Description("Retrieves workflow value records for existing workflows, stopped or running")]
    [ServiceStack.Route("/getworkflowvalues", "GET,POST")]
    [DataContract]
    public class GetWorkflowValues : IRequiresDvSession
    {
        #region IRequiresDvSession

        [DataMember(Order = 1)]
        [Description("The session GUID identifying the current user session.")]
        public Guid SessionGuid { get; set; }

        #endregion
        #region Filter
        /// <summary>
        /// An int, so an omitted filter arrives as 0.
        /// </summary>
        [DataMember(Order = 10)]
        [Description("Filter the result set by a specific workflow ID. User either needs to be workflow admin or have full read access on the object(s) the specified workflow is running on.")]
        public int FilterByWorkflowId { get; set; }
        #endregion

    }

    [DataContract]
    public class GetWorkflowValuesResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        [Description("The status of the response, including error information if any.")]
        public ResponseStatus ResponseStatus { get; set; }
        /// <summary>
        /// Same element type as GetWorkflows.FilterByWorkflowValues, so a record read here has the
        /// shape that filter expects.
        /// </summary>
        [DataMember(Order = 10)]
        [Description("List of workflow values")]
        public IList<dtoWorkflowvalue> ResultList { get; set; }
    }
}
