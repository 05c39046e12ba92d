/*
 * Request and response contract for completing a workflow task over POST. The response carries
 * only a ResponseStatus, so any error is reported through it.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.Workflow
{
    [Description("Completes a workflow task")]
    [Route("/completetask", "POST")]
    [DataContract]
    public class CompleteTask : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public int Taskid { get; set; }

        /// <summary>
        /// Same element type as GetTaskResponse.TaskProperties, whose values the client edits and
        /// sends back here.
        /// </summary>
        [DataMember(Order = 11)]
        public IList<dvObjectProperty> TaskProperties { get; set; }
    }

    [DataContract]
    public class CompleteTaskResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
