using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.Browsing
{
    /// <summary>
    ///     Retrieves the history metadata for a id
    /// </summary>
    [Description("Retrieves the metadata of history entries for the given history entry id (loggingid)")]
    [Route("/gethistorymetadata", Verbs = "GET,POST")]
    [DataContract]
    public class GetHistoryMetadata : IRequiresDvSession
    {
        /// <summary>
        /// The id of the logging entry (column logging).
        /// </summary>
        [DataMember(Order = 10)] 
        public int LoggingId { get; set; }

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
    /// The response.
    /// </summary>
    [DataContract]
    public class GetHistoryMetadataResponse : IHasResponseStatus
    {
        #region IHasResponseStatus Members

        /// <summary>
        /// If there was an exception during the excution of
        /// the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion

        /// <summary>
        ///     Properties of the object
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dvObjectProperty> ObjectPropertyList { get; set; }
    }
}
