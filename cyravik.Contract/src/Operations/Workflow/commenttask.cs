using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;

namespace cyravik.Contract.Operations.Workflow
{
    /// <summary>
    ///     Comments a workflow task
    /// </summary>
    [Description("Comments a workflow task")]
    [Route("/commenttask", Verbs="POST")]
    [DataContract]
    public class CommentTask : IRequiresDvSession
    {
        /// <summary>
        /// Id of the workflow task that receives the comment.
        /// </summary>
        [DataMember(Order=10)]
        public int Taskid { get; set; }

        /// <summary>
        /// Comment text to attach to the task.
        /// </summary>
        [DataMember(Order=11)]
        public string Taskcomment { get; set; }

        #region IRequiresDvSession Members
        
        /// <summary>
        /// Identifies the session to work with.
        /// You get this guid from <see cref="logon"/>
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
        #endregion
    }

    /// <summary>
    /// Response to CommentTask. It carries no data; success is an empty ResponseStatus.
    /// </summary>
    [DataContract]
    public class CommentTaskResponse: IHasResponseStatus
    {
        #region IHasResponseStatus Members

        /// <summary>
        /// If there was an exception during the excution of
        /// the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion
    }
}
