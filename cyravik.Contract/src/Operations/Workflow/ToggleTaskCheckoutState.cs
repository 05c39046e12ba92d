/*
 * Request and response contract, over POST, for marking a task as taken or released without
 * completing it. The request carries the task id and the new dvTaskCheckoutState. The response has
 * only a ResponseStatus.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Workflow
{
    /// <summary>
    /// Toggles the workflow task state
    /// </summary>
    [Description("Informs the server that a user has taken or closed (but not completed) a specific task. It remains open for this and/or other users.")]
    [Route("/toggletaskcheckoutstate", "POST")]
    [DataContract]
    public class ToggleTaskCheckoutState : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public int Taskid { get; set; }

        /// <summary>
        /// The client names the target state explicitly.
        /// </summary>
        [DataMember(Order = 11)]
        public dvTaskCheckoutState NewCheckoutState { get; set; }
    }

    [DataContract]
    public class ToggleTaskCheckoutStateResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
