using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;

namespace cyravik.Contract.Operations.ChatFunctions
{
    /// <summary>
    ///     Sends a chat message
    /// </summary>
    [Description("Sends a chat message")]
    [Route("/chat", Verbs="POST")]
    [DataContract]
    public class Chat : IRequiresDvSession
    {
        /// <summary>
        ///     The chat message to send
        /// </summary>
        [DataMember(Order = 10)]
        public string ChatMessage { get; set; }

        /// <summary>
        ///     The user who receives the chat message
        /// </summary>
        [DataMember(Order = 11)]
        public int ChatRecipientUser { get; set; }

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
    /// Response
    /// </summary>
    [DataContract]
    public class ChatResponse : IHasResponseStatus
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
